// Stand-in for the in-house Framework library, which is not in the project: the status a web method answers.
using System.Collections.Generic;
using Framework.Message;

namespace Framework.Message
{
    public enum MessageSeverity { Error, Fatal }
}

namespace Framework.WebService
{
    public class Status
    {
        public enum StatusCode { Ok, InvalidArgument, GeneralError }

        public class Message
        {
            public MessageSeverity Severity { get; set; }
            public string Code { get; set; }
            public string Text { get; set; }
        }

        public Status()
        {
        }

        public Status(StatusCode code)
        {
            Code = code;
        }

        public StatusCode Code { get; set; }

        public List<Message> Messages { get; set; } = new List<Message>();

        public void AddMessage(MessageSeverity severity, string code, string text)
        {
            Messages.Add(new Message { Severity = severity, Code = code, Text = text });
        }
    }
}
