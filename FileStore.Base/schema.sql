-- FileStore schema on MariaDB. The tables sit in database filestore; each package (FILE_PKG,
-- EXTERNALSYSTEM_PKG) is a database of that name holding its procedures, so CALL FILE_PKG.GetEntity(...)
-- works as the DACs spell it. A procedure's SELECT gives the rows that the "Result" cursor gives on Oracle.
-- Loading it again keeps the data.
CREATE DATABASE IF NOT EXISTS filestore;
CREATE DATABASE IF NOT EXISTS FILE_PKG;
CREATE DATABASE IF NOT EXISTS EXTERNALSYSTEM_PKG;

CREATE TABLE IF NOT EXISTS filestore.file (
  entity_id INT AUTO_INCREMENT PRIMARY KEY,
  lastmodifiedat DATETIME(6) NOT NULL,
  filename VARCHAR(255),
  contenttype VARCHAR(255),
  contentlength BIGINT NOT NULL,
  content LONGBLOB NOT NULL
);

-- An outside system may call the service when its code is here and its calls carry its password.
CREATE TABLE IF NOT EXISTS filestore.externalsystem (
  code VARCHAR(100) PRIMARY KEY
);
ALTER TABLE filestore.externalsystem ADD COLUMN IF NOT EXISTS password VARCHAR(100);

CREATE OR REPLACE PROCEDURE FILE_PKG.GetEntity(IN EntityId INT)
  SELECT entity_id, lastmodifiedat, filename, contenttype, contentlength FROM filestore.file WHERE entity_id = EntityId;

CREATE OR REPLACE PROCEDURE FILE_PKG.GetContent(IN EntityId INT)
  SELECT content FROM filestore.file WHERE entity_id = EntityId;

-- Parameters that share a column's name stand for the parameter in these bodies.
DELIMITER //
CREATE OR REPLACE PROCEDURE FILE_PKG.InsertEntity(OUT EntityId INT, IN Filename VARCHAR(255), IN ContentType VARCHAR(255),
  IN ContentLength BIGINT, IN Content LONGBLOB, OUT Timestamp DATETIME(6))
BEGIN
  SET Timestamp = NOW(6);
  INSERT INTO filestore.file (lastmodifiedat, filename, contenttype, contentlength, content)
    VALUES (Timestamp, Filename, ContentType, ContentLength, Content);
  SET EntityId = LAST_INSERT_ID();
END//

-- Update and delete refuse a Timestamp that is not the row's own: the file changed or went since it was read.
CREATE OR REPLACE PROCEDURE FILE_PKG.UpdateEntity(IN EntityId INT, IN Filename VARCHAR(255), IN ContentType VARCHAR(255),
  IN ContentLength BIGINT, IN Content LONGBLOB, INOUT Timestamp DATETIME(6))
BEGIN
  UPDATE filestore.file SET lastmodifiedat = NOW(6), filename = Filename, contenttype = ContentType,
    contentlength = ContentLength, content = Content
    WHERE entity_id = EntityId AND lastmodifiedat = Timestamp;
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The file was changed or deleted since it was read.';
  END IF;
  SELECT lastmodifiedat INTO Timestamp FROM filestore.file WHERE entity_id = EntityId;
END//

CREATE OR REPLACE PROCEDURE FILE_PKG.DeleteEntity(IN EntityId INT, INOUT Timestamp DATETIME(6))
BEGIN
  DELETE FROM filestore.file WHERE entity_id = EntityId AND lastmodifiedat = Timestamp;
  IF ROW_COUNT() = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The file was changed or deleted since it was read.';
  END IF;
END//
DELIMITER ;

CREATE OR REPLACE PROCEDURE EXTERNALSYSTEM_PKG.GetList()
  SELECT code, password FROM filestore.externalsystem;

-- The service's login (connection string "FileStore.ConnectionString") may only run the packages.
CREATE USER IF NOT EXISTS 'filestore'@'127.0.0.1' IDENTIFIED BY 'filestore';
GRANT EXECUTE ON FILE_PKG.* TO 'filestore'@'127.0.0.1';
GRANT EXECUTE ON EXTERNALSYSTEM_PKG.* TO 'filestore'@'127.0.0.1';
