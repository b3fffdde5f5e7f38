IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'ZentavioLogbookQuery')
    CREATE LOGIN [ZentavioLogbookQuery] WITH PASSWORD = N'{1}', DEFAULT_DATABASE = [{0}]
GO
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'ZentavioLogbookWriter')
    CREATE LOGIN [ZentavioLogbookWriter] WITH PASSWORD = N'{2}', DEFAULT_DATABASE = [{0}]
GO
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'ZentavioSmartClient')
    CREATE LOGIN [ZentavioSmartClient] WITH PASSWORD = N'{3}', DEFAULT_DATABASE = [{0}]
GO
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'ZentavioDb9000Query')
    CREATE LOGIN [ZentavioDb9000Query] WITH PASSWORD = N'{4}', DEFAULT_DATABASE = [{0}]
GO
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'ZentavioDb9000Writer')
    CREATE LOGIN [ZentavioDb9000Writer] WITH PASSWORD = N'{5}', DEFAULT_DATABASE = [{0}]
