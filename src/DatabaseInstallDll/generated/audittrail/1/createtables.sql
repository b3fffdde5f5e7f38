CREATE TABLE [{0}].[dbo].[AuditTrail] (
    [ID] INT NOT NULL PRIMARY KEY,
    [ChangeTime] DATETIME NOT NULL,
    [UserName] NVARCHAR(100) NOT NULL,
    [Action] NVARCHAR(1000) NOT NULL
)
