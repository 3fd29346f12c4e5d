-- Schema of the iVAT profiles database (SQL Server), as the model iVATProfiles.ssdl maps it.

CREATE TABLE [dbo].[Companies] (
    [CompanyID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CompanyName] nvarchar(100) NOT NULL,
    [ApplicationMode] int NOT NULL,
    [OriginalCompID] int NULL,
    [Expert] int NULL,
    [OriginalInvoiceID] int NULL,
    [InvoiceLayoutXml] nvarchar(max) NULL,
    [TenantGUID] uniqueidentifier NULL,
    [VATNumber] nvarchar(50) NULL
);
GO
CREATE TABLE [dbo].[Profiles] (
    [ProfileID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CompanyID] int NOT NULL,
    [ProfileName] nvarchar(100) NOT NULL,
    [PersonsProjectID] int NOT NULL,
    [ItemsProjectID] int NOT NULL,
    [Default_Currency] nvarchar(10) NULL,
    [Store_Situation] int NOT NULL,
    [NationalMentionings] int NOT NULL,
    [Entity_ID] int NULL,
    [ShowEngineVATCode] bit NOT NULL,
    [LastInvoiceNumber] nvarchar(50) NULL,
    [SignWithCertificate] nvarchar(255) NULL,
    [ShowTutorial] bit NOT NULL,
    [OriginalExpertProfileID] int NULL,
    [SaveToInbox] bit NOT NULL,
    [RequesterVATNumberVIES] nvarchar(50) NULL,
    CONSTRAINT [FK_Profiles_Companies] FOREIGN KEY ([CompanyID]) REFERENCES [dbo].[Companies] ([CompanyID])
);
GO
CREATE TABLE [dbo].[Users] (
    [UserID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [Login] nvarchar(100) NOT NULL,
    [Password] nvarchar(255) NULL,
    [Name] nvarchar(100) NULL,
    [FirstName] nvarchar(100) NULL,
    [Phone] nvarchar(50) NULL,
    [Email] nvarchar(255) NULL,
    [CompanyID] int NOT NULL,
    [Culture] nvarchar(10) NULL,
    [NumberGroupSeparator] nvarchar(5) NULL,
    [DatePasswordGranted] datetime NULL,
    [PasswordExpiryDate] datetime NULL,
    [FixedUserMentioning] nvarchar(255) NULL,
    [ItemNotesVisible] int NULL,
    [DataManagementRights] int NULL,
    [CurrentProfileID] int NOT NULL,
    [OriginalExpertUserID] int NULL,
    [OriginalInvoiceUserID] int NULL,
    [EmailConfirmed] bit NULL,
    [DemoAccountActivationDate] datetime NULL,
    [DemoAccountDaysAllowed] int NULL,
    [DemoAccountActivationCode] uniqueidentifier NULL,
    [Salt] nvarchar(255) NULL,
    CONSTRAINT [FK_Users_Companies] FOREIGN KEY ([CompanyID]) REFERENCES [dbo].[Companies] ([CompanyID]),
    CONSTRAINT [FK_Users_Profiles] FOREIGN KEY ([CurrentProfileID]) REFERENCES [dbo].[Profiles] ([ProfileID])
);
GO
CREATE TABLE [dbo].[Roles] (
    [RoleID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [RoleName] nvarchar(100) NOT NULL
);
GO
CREATE TABLE [dbo].[UserRoles] (
    [UserID] int NOT NULL,
    [RoleID] int NOT NULL,
    CONSTRAINT [PK_UserRoles] PRIMARY KEY ([UserID], [RoleID]),
    CONSTRAINT [FK_UserRoles_Roles] FOREIGN KEY ([RoleID]) REFERENCES [dbo].[Roles] ([RoleID]),
    CONSTRAINT [FK_UserRoles_Users] FOREIGN KEY ([UserID]) REFERENCES [dbo].[Users] ([UserID])
);
GO
CREATE TABLE [dbo].[CRUserSettings] (
    [UserID] int NOT NULL,
    [PagingCountVATReturnHistory] int NOT NULL,
    [BoxDetailsPagingCount] int NOT NULL,
    CONSTRAINT [PK_CRUserSettings] PRIMARY KEY ([UserID]),
    CONSTRAINT [FK_CRUserSettings_Users] FOREIGN KEY ([UserID]) REFERENCES [dbo].[Users] ([UserID])
);
GO
CREATE TABLE [dbo].[AllowedIPAddresses] (
    [CompanyID] int NOT NULL,
    [IPAddress] nvarchar(50) NOT NULL,
    CONSTRAINT [PK_AllowedIPAddresses] PRIMARY KEY ([CompanyID], [IPAddress]),
    CONSTRAINT [FK_AllowedIPAddresses_Companies] FOREIGN KEY ([CompanyID]) REFERENCES [dbo].[Companies] ([CompanyID])
);
GO
CREATE TABLE [dbo].[CompanyInvoiceNumbers] (
    [CompanyID] int NOT NULL,
    [PersonID] int NOT NULL,
    [InvoiceType] int NOT NULL,
    [InvoiceNumber] nvarchar(50) NULL,
    CONSTRAINT [PK_CompanyInvoiceNumbers] PRIMARY KEY ([CompanyID], [PersonID], [InvoiceType]),
    CONSTRAINT [FK_CompanyInvoiceNumbers_Companies] FOREIGN KEY ([CompanyID]) REFERENCES [dbo].[Companies] ([CompanyID])
);
GO
CREATE TABLE [dbo].[CompanyMentionings] (
    [CompanyMentioningID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CompanyID] int NOT NULL,
    [ShortDescription] nvarchar(100) NOT NULL,
    [MentioningText] nvarchar(max) NULL,
    CONSTRAINT [FK_CompanyMentionings_Companies] FOREIGN KEY ([CompanyID]) REFERENCES [dbo].[Companies] ([CompanyID])
);
GO
CREATE TABLE [dbo].[RegisteredReferenceCodes] (
    [ReferenceCode] nvarchar(50) NOT NULL,
    [CompanyID] int NULL,
    CONSTRAINT [PK_RegisteredReferenceCodes] PRIMARY KEY ([ReferenceCode]),
    CONSTRAINT [FK_RegisteredReferenceCodes_Companies] FOREIGN KEY ([CompanyID]) REFERENCES [dbo].[Companies] ([CompanyID])
);
GO
CREATE TABLE [dbo].[Invoices] (
    [InvoiceID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [CompanyID] int NOT NULL,
    [InvoiceNumber] nvarchar(50) NOT NULL,
    [DocumentType] int NOT NULL,
    [DateCreated] datetime NOT NULL,
    [SupplierID] int NOT NULL,
    [SupplierName] nvarchar(255) NULL,
    [SupplierChosenVATNumber] nvarchar(50) NULL,
    [CustomerID] int NULL,
    [CustomerName] nvarchar(255) NULL,
    [CustomerChosenVATNumber] nvarchar(50) NULL,
    [TotalTaxableBasis] float NOT NULL,
    [TotalVAT] float NOT NULL,
    [TotalAmount] float NOT NULL,
    [InvoiceXml] nvarchar(max) NULL,
    [InvoicePdf] varbinary(max) NULL,
    [ReferenceInvoiceNumber] nvarchar(50) NULL,
    [CustomInvoiceData] nvarchar(max) NULL,
    [SupplierCode] nvarchar(50) NULL,
    [CustomerCode] nvarchar(50) NULL,
    [ExportTimeStamp] datetime NULL,
    CONSTRAINT [FK_Invoices_Companies] FOREIGN KEY ([CompanyID]) REFERENCES [dbo].[Companies] ([CompanyID])
);
GO
CREATE TABLE [dbo].[InvoiceLines] (
    [InvoiceLineID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [InvoiceID] int NOT NULL,
    [CustomInvoiceLineData] nvarchar(max) NULL,
    [TaxableBasis] float NOT NULL,
    CONSTRAINT [FK_InvoiceLines_Invoices] FOREIGN KEY ([InvoiceID]) REFERENCES [dbo].[Invoices] ([InvoiceID])
);
GO
CREATE TABLE [dbo].[XmlInvoiceGUIDS] (
    [InvoiceID] int NOT NULL,
    [xmlInvoiceId] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [xmlInvoiceGUID] uniqueidentifier NOT NULL,
    CONSTRAINT [FK_XmlInvoiceGUIDS_Invoices] FOREIGN KEY ([InvoiceID]) REFERENCES [dbo].[Invoices] ([InvoiceID])
);
GO
CREATE TABLE [dbo].[ExpertInvoices] (
    [ExpertInvoiceID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [InvoiceDate] datetime NULL,
    [InvoiceXML] nvarchar(max) NULL,
    [HistoryXML] nvarchar(max) NULL,
    [Description] nvarchar(255) NULL,
    [ProfileID] int NULL,
    CONSTRAINT [FK_ExpertInvoices_Profiles] FOREIGN KEY ([ProfileID]) REFERENCES [dbo].[Profiles] ([ProfileID])
);
GO
CREATE TABLE [dbo].[ExpertInvoicesDetails] (
    [ExpertInvoicesDetailsID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [ExpertInvoiceID] int NULL,
    [Country] nvarchar(50) NULL,
    [Box_Name] nvarchar(50) NULL,
    [Box_Value] float NULL,
    [Box_Type] float NULL,
    [Currency] nvarchar(10) NULL,
    CONSTRAINT [FK_ExpertInvoicesDetails_ExpertInvoices] FOREIGN KEY ([ExpertInvoiceID]) REFERENCES [dbo].[ExpertInvoices] ([ExpertInvoiceID])
);
GO
CREATE TABLE [dbo].[VATNumberControlHistories] (
    [VATNumberControlHistoryID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [UserID] int NOT NULL,
    [ControlTime] datetime NOT NULL,
    [FileName] nvarchar(255) NULL
);
GO
CREATE TABLE [dbo].[VATNumberControlHistoryDetails] (
    [VATNumberControlHistoryDetailID] int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    [VATNumberControlHistoryID] int NOT NULL,
    [VATNumber] nvarchar(50) NOT NULL,
    [Name] nvarchar(255) NULL,
    [Address] nvarchar(255) NULL,
    [Zip] nvarchar(20) NULL,
    [City] nvarchar(100) NULL,
    [ControlStatus] smallint NULL,
    CONSTRAINT [FK_VATNumberControlHistoryDetails_VATNumberControlHistories] FOREIGN KEY ([VATNumberControlHistoryID]) REFERENCES [dbo].[VATNumberControlHistories] ([VATNumberControlHistoryID])
);
GO
CREATE TABLE [dbo].[DatabaseStates] (
    [DBVersion] int NOT NULL,
    CONSTRAINT [PK_DatabaseStates] PRIMARY KEY ([DBVersion])
);
GO
