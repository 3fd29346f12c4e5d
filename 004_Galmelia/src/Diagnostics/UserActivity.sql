-- The "Logging" database: the table Logging.LogUserActivity writes.
CREATE TABLE UserActivity (
    [UserID] int NOT NULL,
    [Activity] int NOT NULL,
    [ActivitySubType] int NOT NULL,
    [ActivityDate] datetime NOT NULL,
    [ActivityPage] nvarchar(255) NULL,
    [Message] nvarchar(max) NULL,
    [HostAddress] nvarchar(50) NULL,
    [HostName] nvarchar(255) NULL,
    [UserAgent] nvarchar(max) NULL
);
