// Stand-in for the activation engine's local storage: trusted storage records, stored requests
// and pending short-code requests, kept in files under one folder (ACTBRICK_STORE, else
// CommonApplicationData/JaldeMex/ActBrick), and the engine's settings file there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ActBrickDotNetWrapper
{
    [Serializable]
    public class RequestAction
    {
        [XmlAttribute] public string Type { get; set; }
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public uint Seats { get; set; }
    }

    [Serializable]
    public class StoredRequestRecord
    {
        public string Reference { get; set; } = string.Empty;
        public List<RequestAction> Actions { get; set; } = new List<RequestAction>();
    }

    [Serializable]
    public class PendingShortCode
    {
        public string AsrFile { get; set; }
        public EnumShortCodeActionType Action { get; set; }
        public string Code { get; set; }
    }

    [Serializable]
    public class BrickState
    {
        public List<TSLicenseInfo> Licenses { get; set; } = new List<TSLicenseInfo>();
        public List<StoredRequestRecord> Requests { get; set; } = new List<StoredRequestRecord>();
        public List<PendingShortCode> Pending { get; set; } = new List<PendingShortCode>();
    }

    /// <summary>Back-end addresses and the connectivity timeout; the defaults point at this machine.</summary>
    [Serializable]
    public class BrickSettings
    {
        public string PortalUri { get; set; } = "http://127.0.0.1:8080/portal";
        public string FnoServerUri { get; set; } = "http://127.0.0.1:8082/flexnet/services";
        public string LineItemServiceUri { get; set; } = "http://127.0.0.1:8081/LineItemInformationService";
        public uint CheckConnectivityTimeout { get; set; } = 5;
    }

    public static class BrickStore
    {
        private static readonly object Sync = new object();

        public static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("ACTBRICK_STORE");
                return string.IsNullOrEmpty(folder)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "JaldeMex", "ActBrick")
                    : folder;
            }
        }

        public static bool IsUsable()
        {
            try
            {
                Directory.CreateDirectory(Folder);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static T Read<T>(string name) where T : new()
        {
            string path = Path.Combine(Folder, name);
            if (!File.Exists(path))
            {
                return new T();
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static BrickSettings Settings
        {
            get { lock (Sync) { return Read<BrickSettings>("settings.xml"); } }
        }

        /// <summary>Reads the storage.</summary>
        public static T Query<T>(Func<BrickState, T> read)
        {
            lock (Sync)
            {
                return read(Read<BrickState>("storage.xml"));
            }
        }

        /// <summary>Reads the storage, lets change alter it and writes it back.</summary>
        public static T Update<T>(Func<BrickState, T> change)
        {
            lock (Sync)
            {
                BrickState state = Read<BrickState>("storage.xml");
                T result = change(state);
                Directory.CreateDirectory(Folder);
                using (FileStream stream = File.Create(Path.Combine(Folder, "storage.xml")))
                {
                    new XmlSerializer(typeof(BrickState)).Serialize(stream, state);
                }
                return result;
            }
        }

        /// <summary>Puts a licence record into trusted storage. Nothing in the utility calls this;
        /// only a test's own call does.</summary>
        public static void AddLicense(TSLicenseInfo license)
        {
            Update(state => { state.Licenses.Add(license); return 0; });
        }
    }
}
