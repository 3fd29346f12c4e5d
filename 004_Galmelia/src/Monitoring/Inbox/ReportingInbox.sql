-- A database inbox of the monitoring service: iVATInboxesListing.xml names the table (TableName),
-- and InboxDatabaseMonitor counts its rows by ID.
CREATE TABLE ReportingInbox (
    ID int NOT NULL PRIMARY KEY
);
