-- Solviza database schema: the tables and procedures that SolvizaDB uses.
-- Run it in the Solviza database; batches are separated by GO.
CREATE TABLE dbo.tblDbSetting (
    Setting NVARCHAR(50) NOT NULL PRIMARY KEY,
    Value NVARCHAR(255) NULL
)
GO
INSERT INTO dbo.tblDbSetting (Setting, Value) VALUES ('VERSION', '1')
GO
CREATE TABLE dbo.tblSession (
    SessionId NVARCHAR(50) NOT NULL PRIMARY KEY,
    ConfiguratorName NVARCHAR(255) NULL,
    ServerName NVARCHAR(255) NULL,
    WorkstationName NVARCHAR(255) NULL,
    WorkstationIP NVARCHAR(255) NULL,
    WorkstationHWID NVARCHAR(255) NULL,
    AgentName NVARCHAR(255) NULL,
    StartTime DATETIME NULL,
    EndTime DATETIME NULL,
    SeatingType INT NULL,
    LocalPath NVARCHAR(255) NULL,
    Flags INT NULL,
    Lock BIT NULL
)
GO
CREATE TABLE dbo.tblRecording (
    RecordingId NVARCHAR(50) NOT NULL PRIMARY KEY,
    SessionId NVARCHAR(50) NOT NULL
)
GO
CREATE PROCEDURE dbo.sp_InsertSession
    @SessionId NVARCHAR(50), @ConfiguratorName NVARCHAR(255), @ServerName NVARCHAR(255),
    @WorkstationName NVARCHAR(255), @WorkstationIP NVARCHAR(255), @WorkstationHWID NVARCHAR(255),
    @AgentName NVARCHAR(255), @StartTime DATETIME, @EndTime DATETIME, @SeatingType INT,
    @LocalPath NVARCHAR(255), @Flags INT, @Lock BIT
AS
INSERT INTO dbo.tblSession (SessionId, ConfiguratorName, ServerName, WorkstationName, WorkstationIP, WorkstationHWID, AgentName, StartTime, EndTime, SeatingType, LocalPath, Flags, Lock)
VALUES (@SessionId, @ConfiguratorName, @ServerName, @WorkstationName, @WorkstationIP, @WorkstationHWID, @AgentName, @StartTime, @EndTime, @SeatingType, @LocalPath, @Flags, @Lock)
GO
CREATE PROCEDURE dbo.sp_InsertRecording
    @RecordingId NVARCHAR(50), @SessionId NVARCHAR(50)
AS
INSERT INTO dbo.tblRecording (RecordingId, SessionId) VALUES (@RecordingId, @SessionId)
GO
