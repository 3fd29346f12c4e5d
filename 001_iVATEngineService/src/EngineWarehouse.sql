-- Engine warehouse database (the service's DbConnectionString): the tables EngineWarehouseDatamodule uses.
CREATE TABLE EngineTransactionLog (
    ID int NOT NULL PRIMARY KEY,
    DateProcessed datetime NOT NULL,
    InputXML nvarchar(max) NULL,
    OutputXML nvarchar(max) NULL
);

CREATE TABLE [invoice filenames register] (
    FileName nvarchar(255) NOT NULL
);

CREATE TABLE [error log] (
    [Document Name] nvarchar(255) NOT NULL
);
