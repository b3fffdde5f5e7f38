using System;

namespace MetaData
{
    /// <summary>
    /// Describes the embedded scripts and reports: for each database type its versions, and for
    /// each version its steps in the order they run. Stored SOAP-serialized under the resource key
    /// "@@METADATA"; it holds arrays only, because SoapFormatter serializes no generic types.
    /// </summary>
    [Serializable]
    public class ResourceMetaData
    {
        private DatabaseTypeMetaData[] types;

        public ResourceMetaData(DatabaseTypeMetaData[] types)
        {
            this.types = types;
        }

        /// <summary>Database types are matched ignoring case, as the resource keys are lowercased.</summary>
        public bool Contains(string type)
        {
            return this[type] != null;
        }

        /// <summary>The metadata of a database type, or null for an unknown type.</summary>
        public DatabaseTypeMetaData this[string type]
        {
            get
            {
                foreach (DatabaseTypeMetaData typeMetaData in types)
                {
                    if (string.Compare(typeMetaData.Name, type, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return typeMetaData;
                    }
                }
                return null;
            }
        }
    }

    [Serializable]
    public class DatabaseTypeMetaData
    {
        private string name;
        private VersionMetaData[] versions;

        public DatabaseTypeMetaData(string name, VersionMetaData[] versions)
        {
            this.name = name;
            this.versions = versions;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>The version numbers, ascending.</summary>
        public int[] SortedVersions
        {
            get
            {
                int[] numbers = new int[versions.Length];
                for (int i = 0; i < versions.Length; i++)
                {
                    numbers[i] = versions[i].VersionNumber;
                }
                Array.Sort(numbers);
                return numbers;
            }
        }

        public VersionMetaData Newest
        {
            get { return this[SortedVersions[versions.Length - 1]]; }
        }

        /// <summary>The metadata of a version, or null for a version the type does not have.</summary>
        public VersionMetaData this[int versionNumber]
        {
            get
            {
                foreach (VersionMetaData version in versions)
                {
                    if (version.VersionNumber == versionNumber)
                    {
                        return version;
                    }
                }
                return null;
            }
        }
    }

    [Serializable]
    public class VersionMetaData
    {
        private int versionNumber;
        private string[] steps;

        public VersionMetaData(int versionNumber, string[] steps)
        {
            this.versionNumber = versionNumber;
            this.steps = steps;
        }

        public int VersionNumber
        {
            get { return versionNumber; }
        }

        /// <summary>The script, report and action names of the version, in the order they run.</summary>
        public string[] Steps
        {
            get { return steps; }
        }
    }
}
