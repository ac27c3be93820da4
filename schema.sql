CREATE TABLE users (UserID INTEGER PRIMARY KEY, NickName TEXT, Email TEXT, ContactEmail TEXT, Password TEXT,
    RegisterTime DATETIME, HomepageAddress TEXT, CommentStataus BOOLEAN, MessageStatus BOOLEAN);
CREATE TABLE projects (ProjectID INTEGER PRIMARY KEY, ProjectName TEXT, UserID INTEGER, CityCode TEXT,
    CategoryID INTEGER, CategoryDesc TEXT);
CREATE TABLE locations (CityCode TEXT PRIMARY KEY, CityName TEXT);
INSERT INTO locations VALUES ('110100', '北京'), ('310100', '上海'), ('510100', '成都');
