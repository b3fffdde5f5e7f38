INSERT INTO [{0}].[dbo].[Schema_Migration] ([ID]) VALUES (2)
