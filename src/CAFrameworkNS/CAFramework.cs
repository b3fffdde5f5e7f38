using System;
using System.Collections.Generic;
using System.IO;

namespace CAFrameworkNS
{
    /// <summary>What a custom action returns to the installer: the installer's own error codes.</summary>
    public enum MSIError
    {
        Success = 0,
        InstallFailure = 1603
    }

    /// <summary>
    /// An error a custom action reports to the user. Each error class has its own text in the
    /// message table (CAErrorMessages.txt, keyed by the class name); the arguments fill in its
    /// {0}, {1}, ... places.
    /// </summary>
    public class CAError : Exception
    {
        private static Dictionary<string, string> messages;
        private readonly string[] arguments;

        public CAError() : this(new string[0]) { }

        public CAError(string[] arguments)
        {
            this.arguments = arguments;
        }

        public override string Message
        {
            get
            {
                string text;
                if (Messages.TryGetValue(GetType().Name, out text))
                    return String.Format(text, (object[])arguments);
                return GetType().Name + ": " + String.Join(", ", arguments);
            }
        }

        private static Dictionary<string, string> Messages
        {
            get
            {
                if (messages == null)
                {
                    Dictionary<string, string> table = new Dictionary<string, string>();
                    using (StreamReader reader = new StreamReader(typeof(CAError).Assembly.GetManifestResourceStream("CAFrameworkNS.CAErrorMessages.txt")))
                        for (string line; (line = reader.ReadLine()) != null; )
                            if (line.IndexOf('=') > 0)
                                table[line.Substring(0, line.IndexOf('='))] = line.Substring(line.IndexOf('=') + 1);
                    messages = table;
                }
                return messages;
            }
        }
    }

    /// <summary>
    /// One step for the deferred part of an install. The records of one run form a chain, each
    /// linked to the one built before it; the chain travels serialized in CustomActionData.
    /// </summary>
    [Serializable]
    public class SettingsRecord
    {
        public readonly SettingsRecord previous;

        public SettingsRecord(SettingsRecord previous)
        {
            this.previous = previous;
        }
    }
}
