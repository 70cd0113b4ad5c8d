-- The program's database (T-SQL): one table for each kind of row its SQL reads and writes.

-- Catalog entries (RecordStore) and truck-load details (AuditedRecordStore2), AppConfig's SQL
CREATE TABLE dbo.TruckLoad (
    iTruckLoadID INT IDENTITY(1,1) PRIMARY KEY,
    cArrierName NVARCHAR(100) NOT NULL DEFAULT '',
    PermisionLicence NVARCHAR(100) NOT NULL,
    fTarra REAL NOT NULL
);
GO

-- Item settings (ProfileRepository)
CREATE TABLE dbo.Usuario (
    identificador INT IDENTITY(1,1) PRIMARY KEY,
    nombreusuario NVARCHAR(100) NOT NULL,
    apellidousuario NVARCHAR(100) NOT NULL DEFAULT '',
    sexo TINYINT NOT NULL,
    edad TINYINT NOT NULL,
    nroplantaspordefecto REAL NOT NULL,
    log NVARCHAR(100) NOT NULL
);
GO

-- Process records and their rule marks (RecordRepository2): a rule mark holds only idusuario, valor and tiempo
CREATE TABLE dbo.Scores (
    identificador INT IDENTITY(1,1) PRIMARY KEY,
    idusuario INT NOT NULL,
    fecha DATETIME NULL,
    puntaje INT NULL,
    nivel TINYINT NULL,
    tiempo DATETIME NULL,
    movimientos REAL NULL,
    nroJuego INT NULL,
    valor SMALLINT NULL
);
GO

-- Licences (LicenseStore)
CREATE TABLE dbo.License (
    Serial INT IDENTITY(1,1) PRIMARY KEY,
    Duration INT NOT NULL,
    RegionId INT NOT NULL,
    TierId INT NOT NULL,
    Issued DATETIME NOT NULL,
    Expires DATETIME NOT NULL,
    Holder NVARCHAR(100) NOT NULL,
    Score REAL NOT NULL,
    Active BIT NOT NULL,
    Kind TINYINT NOT NULL,
    Attempts INT NOT NULL
);
GO

-- Level entries (EntryRules): sideLength is the process record, maxTime the group
CREATE TABLE dbo.Levels (
    LevelID INT IDENTITY(1,1) PRIMARY KEY,
    sideLength INT NOT NULL,
    maxTime INT NOT NULL
);
GO

-- A flag and a level value of an entry for each kind
CREATE TABLE dbo.LevelFlags (
    LevelID INT NOT NULL,
    Kind INT NOT NULL,
    Flag BIT NOT NULL,
    Value TINYINT NOT NULL
);
GO

CREATE PROCEDURE dbo.Level_Add @sideLength INT, @maxTime INT
AS
INSERT INTO dbo.Levels (sideLength, maxTime) VALUES (@sideLength, @maxTime);
SELECT SCOPE_IDENTITY();
GO

CREATE PROCEDURE dbo.Level_Exists @levelID INT
AS
SELECT sideLength, maxTime FROM dbo.Levels WHERE LevelID = @levelID;
GO

CREATE PROCEDURE dbo.Level_ExistsByName @levelName INT
AS
SELECT LevelID AS sideLength, maxTime FROM dbo.Levels WHERE sideLength = @levelName;
GO

CREATE PROCEDURE dbo.Level_Update @levelID INT, @sideLength INT, @maxTime INT
AS
UPDATE dbo.Levels SET sideLength = @sideLength, maxTime = @maxTime WHERE LevelID = @levelID;
GO

CREATE PROCEDURE dbo.Level_Delete @levelID INT
AS
DELETE FROM dbo.Levels WHERE LevelID = @levelID;
GO

CREATE PROCEDURE dbo.Level_GetList
AS
SELECT LevelID, sideLength, maxTime FROM dbo.Levels;
GO

CREATE PROCEDURE dbo.Level_GetFlag @levelID INT, @value INT
AS
SELECT Flag FROM dbo.LevelFlags WHERE LevelID = @levelID AND Kind = @value;
GO

CREATE PROCEDURE dbo.Level_HasMatch @levelID INT, @value INT
AS
SELECT Flag FROM dbo.LevelFlags WHERE LevelID = @levelID AND Kind = @value AND Flag = 1;
GO

CREATE PROCEDURE dbo.Level_RecordExists @levelID INT, @value INT
AS
SELECT Flag FROM dbo.LevelFlags WHERE LevelID = @levelID AND Kind = @value AND Flag = 0;
GO

CREATE PROCEDURE dbo.Level_GetByte @levelID INT, @value INT
AS
SELECT Value FROM dbo.LevelFlags WHERE LevelID = @levelID AND Kind = @value;
GO

-- E-mail requests (RecordStore2): a request is completed once its CompleteDate has passed
CREATE TABLE dbo.Email (
    EmailId INT IDENTITY(1,1) PRIMARY KEY,
    Recipients NVARCHAR(4000) NOT NULL,
    Subject NVARCHAR(400) NOT NULL,
    AttachmentPaths NVARCHAR(4000) NULL,
    Body NVARCHAR(4000) NOT NULL,
    [Key] NVARCHAR(100) NOT NULL,
    CompleteDate DATETIME NOT NULL,
    Attempts TINYINT NOT NULL,
    Error NVARCHAR(4000) NOT NULL,
    CreatedBy NVARCHAR(100) NOT NULL,
    ModifiedBy NVARCHAR(100) NULL,
    TransferId INT NOT NULL,
    Notes NVARCHAR(4000) NULL
);
GO

CREATE PROCEDURE dbo.uspEmail_GetEmail @EmailId INT = NULL, @Key NVARCHAR(100) = NULL
AS
SELECT EmailId, Recipients, Subject, AttachmentPaths, Body, [Key], CompleteDate, Attempts, Error, CreatedBy, ModifiedBy, TransferId, Notes
FROM dbo.Email WHERE EmailId = @EmailId OR [Key] = @Key;
GO

CREATE PROCEDURE dbo.uspEmail_tAddEmail @Recipients NVARCHAR(4000), @Subject NVARCHAR(400), @AttachmentPaths NVARCHAR(4000),
    @Body NVARCHAR(4000), @Key NVARCHAR(100), @CompleteDate DATETIME, @Attempts TINYINT, @Error NVARCHAR(4000),
    @CreatedBy NVARCHAR(100), @ModifiedBy NVARCHAR(100), @TransferId INT, @Notes NVARCHAR(4000)
AS
INSERT INTO dbo.Email (Recipients, Subject, AttachmentPaths, Body, [Key], CompleteDate, Attempts, Error, CreatedBy, ModifiedBy, TransferId, Notes)
VALUES (@Recipients, @Subject, @AttachmentPaths, @Body, @Key, @CompleteDate, @Attempts, @Error, @CreatedBy, @ModifiedBy, @TransferId, @Notes);
SELECT SCOPE_IDENTITY();
GO

CREATE PROCEDURE dbo.uspEmail_tUpdateEmail @EmailId INT, @Recipients NVARCHAR(4000), @Subject NVARCHAR(400), @AttachmentPaths NVARCHAR(4000),
    @Body NVARCHAR(4000), @Key NVARCHAR(100), @CompleteDate DATETIME, @Attempts TINYINT, @Error NVARCHAR(4000),
    @CreatedBy NVARCHAR(100), @ModifiedBy NVARCHAR(100), @TransferId INT, @Notes NVARCHAR(4000)
AS
UPDATE dbo.Email SET Recipients = @Recipients, Subject = @Subject, AttachmentPaths = @AttachmentPaths, Body = @Body, [Key] = @Key,
    CompleteDate = @CompleteDate, Attempts = @Attempts, Error = @Error, CreatedBy = @CreatedBy, ModifiedBy = @ModifiedBy,
    TransferId = @TransferId, Notes = @Notes
WHERE EmailId = @EmailId;
GO

CREATE PROCEDURE dbo.uspEmail_GetUnprocessedEmailRequests
AS
SELECT * FROM dbo.Email WHERE CompleteDate > CURRENT_TIMESTAMP;
GO

CREATE PROCEDURE dbo.uspEmail_tDeleteEmail @EmailId INT
AS
DELETE FROM dbo.Email WHERE EmailId = @EmailId;
GO

CREATE PROCEDURE dbo.uspEmail_EmailIdExists @EmailId INT
AS
SELECT EmailId FROM dbo.Email WHERE EmailId = @EmailId;
GO

CREATE PROCEDURE dbo.uspEmail_KeyExists @Key NVARCHAR(100)
AS
SELECT EmailId FROM dbo.Email WHERE [Key] = @Key;
GO
