ALTER TABLE [{0}].[dbo].[Events] ADD [Severity] INT NULL
