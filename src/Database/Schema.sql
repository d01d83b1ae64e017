CREATE TABLE [Principal] (
    [PrincipalID] INT NOT NULL PRIMARY KEY,
    [Type] INT NOT NULL,
    [ADId] UNIQUEIDENTIFIER NULL,
    [GroupId] UNIQUEIDENTIFIER NULL,
    [DisplayName] NVARCHAR(256) NULL,
    [LastSync] DATETIME NULL
);

CREATE TABLE [PrincipalGrouping] (
    [Groups_PrincipalID] INT NOT NULL REFERENCES [Principal] ([PrincipalID]),
    [Members_PrincipalID] INT NOT NULL REFERENCES [Principal] ([PrincipalID]),
    PRIMARY KEY ([Groups_PrincipalID], [Members_PrincipalID])
);

CREATE TABLE [Setting] (
    [Name] NVARCHAR(256) NOT NULL PRIMARY KEY,
    [Value] NVARCHAR(4000) NULL,
    [Date] DATETIMEOFFSET NOT NULL
);

CREATE TABLE [MeldeviaTimerJob] (
    [Name] NVARCHAR(256) NOT NULL PRIMARY KEY,
    [Started] DATETIMEOFFSET NULL
);

INSERT INTO [MeldeviaTimerJob] ([Name]) VALUES ('ADGroupSynchronizer');
