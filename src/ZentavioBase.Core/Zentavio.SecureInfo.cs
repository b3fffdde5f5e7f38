namespace Zentavio.SecureInfo
{
    /// <summary>The keys of the DB-user data of the platform installation.</summary>
    public static class Declares
    {
        public static string ZENTAVIO_CRYPTO_DBUSER_PWHASH()
        {
            return "Zentavio-DBUser-Platform";
        }

        public static string ZENTAVIO_CRYPTO_DBUSER_VIKEY()
        {
            return "Zv3Db8Us2Er5Iv7K";
        }

        public static string ZENTAVIO_CRYPTO_SALTKEY()
        {
            return "Zentavio-Salt-Key";
        }
    }
}
