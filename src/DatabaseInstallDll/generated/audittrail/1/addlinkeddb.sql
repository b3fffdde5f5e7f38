IF NOT EXISTS (SELECT * FROM sys.servers WHERE name = N'ZENTAVIO_LOGBOOK')
    EXEC sp_addlinkedserver @server = N'ZENTAVIO_LOGBOOK', @srvproduct = N'', @provider = N'SQLNCLI', @datasrc = N'{1}', @catalog = N'{2}'
GO
EXEC sp_addlinkedsrvlogin @rmtsrvname = N'ZENTAVIO_LOGBOOK', @useself = N'False', @locallogin = NULL, @rmtuser = N'{3}', @rmtpassword = N'{4}'
