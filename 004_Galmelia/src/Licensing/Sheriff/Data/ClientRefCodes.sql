-- The licence reference code table SheriffDataModule reads; the dates are text, as it reads them.
CREATE TABLE [Client Ref Codes] (
    [ID] int NOT NULL PRIMARY KEY,
    [Client Name] nvarchar(255) NOT NULL,
    [Client Program] nvarchar(255) NOT NULL,
    [Client Product ID] nvarchar(50) NOT NULL,
    [Client Reference Code] nvarchar(50) NOT NULL,
    [Client Licence Key] nvarchar(255) NOT NULL,
    [Date Started] nvarchar(50) NOT NULL,
    [Code Terminated] int NOT NULL,
    [Date Terminated] nvarchar(50) NOT NULL,
    [Users Limit] int NOT NULL,
    [Access Limit] int NOT NULL,
    [Extra Key] nvarchar(255) NULL,
    [Origin] int NOT NULL,
    [DateModified] nvarchar(50) NOT NULL,
    [AdminUser] int NOT NULL
);
