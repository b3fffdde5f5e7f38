CREATE TABLE [{0}].[dbo].[Events] (
    [ID] INT NOT NULL PRIMARY KEY,
    [EventTime] DATETIME NOT NULL,
    [Source] NVARCHAR(100) NOT NULL,
    [Message] NVARCHAR(1000) NULL,
    [UserPermission] NVARCHAR(100) NULL
)
GO
CREATE INDEX [IX_Events_EventTime] ON [dbo].[Events] ([EventTime])
