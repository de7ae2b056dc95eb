/*
 * Keeps a list of hosts (address, login, password and a last-used flag) in one shared instance and
 * stores them as XML in the user's application-data folder. The Instance property builds that
 * object once under a lock and fills it from the file. A missing file gives an empty list, and an
 * unreadable file makes Instance throw InvalidDataException. AddHost and RemoveHost change the
 * list in memory and then rewrite the whole file through Save. Passwords are encrypted when saved
 * and decrypted when loaded, using the class's constant key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using THCUtils;

namespace BaytechControl
{
    class Settings
    {
        /// <summary>
        /// Passed as both key arguments to Encryption.EncryptString and DecryptString, so Save and
        /// Load must use the same value for stored passwords to read back.
        /// </summary>
        private const string EncKey = "ENCRYPTION_KEY_PLACEHOLDER";

        private static readonly string SavePath = Path.Combine(
            Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), 
            "BaytechControlHosts.cfg" );

        public class Host
        {
            public string IP { get; set; }
            public string Login { get; set; }
            public string Password { get; set; }
            public bool LastUsed { get; set; }

            public override string ToString()
            {
                return IP;
            }
        }

        private static object _sync = new object();
        private static volatile Settings _instance = null;
        public static Settings Instance
        {
            get
            {
                lock( _sync )
                {
                    // The check and the assignment both happen under _sync, so only one thread
                    // builds and loads the settings.
                    if( _instance == null )
                    {
                        var settings = new Settings();
                        // If Load fails, the exception leaves _instance null, so the next access
                        // tries the load again.
                        if( !settings.Load() )
                            throw new InvalidDataException( "Cannot read " + SavePath );
                        _instance = settings;
                    }
                }

                return _instance;
            }
        }

        private List<Host> _Hosts { get; set; }

        public Settings()
        {
            _Hosts = new List<Host>();
        }

        public void AddHost( string IP, string Login, string Password )
        {
            // Addresses are compared with the invariant culture, ignoring case. Adding "HOST1"
            // after "host1" updates the existing entry's login and password instead of adding a
            // second entry.
            var host = _Hosts.FirstOrDefault( h => h.IP.Equals( IP, StringComparison.InvariantCultureIgnoreCase ) );
            if( host == null )
                _Hosts.Add( new Host() { IP = IP, Login = Login, Password = Password } );
            else
            {
                host.Login = Login;
                host.Password = Password;
            }

            // After this call, only the added or updated host is flagged as last used.
            SetLastUsedHost( IP );
            Save();
        }

        public void RemoveHost( string IP )
        {
            var host = _Hosts.FirstOrDefault( h => h.IP.Equals( IP, StringComparison.InvariantCultureIgnoreCase ) );
            
            if( host != null )
                _Hosts.Remove( host );

            // Runs even when no host matched, which rewrites the file with the unchanged list.
            Save();
        }

        public string[] HostList
        {
            get { return _Hosts.Select( h => h.IP ).ToArray(); }
        }

        public Host GetHost( string IP )
        {
            return _Hosts.FirstOrDefault( h => h.IP.Equals( IP, StringComparison.InvariantCultureIgnoreCase ) );
        }

        public Host GetLastHost()
        {
            // Returns null when no host is flagged, for example after the last-used host was
            // removed.
            return _Hosts.FirstOrDefault( h => h.LastUsed );
        }

        private void SetLastUsedHost( string IP )
        {
            foreach( var host in _Hosts )
                host.LastUsed = host.IP.Equals( IP, StringComparison.InvariantCultureIgnoreCase );
        }

        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement settings = doc.CreateElement( "Settings" );
            XmlElement hosts = doc.CreateElement( "Hosts" );

            XmlElement host;
            foreach( var h in _Hosts )
            {
                host = doc.CreateElement( "Host" );
                host.Attributes.Append( XmlUtils.CreateAttribute( doc, "IP", h.IP ) );
                host.Attributes.Append( XmlUtils.CreateAttribute( doc, "Login", h.Login ) );
                host.Attributes.Append( XmlUtils.CreateAttribute( doc, "Password", Encryption.EncryptString( h.Password, EncKey, EncKey ) ) );
                // Load reads this attribute back, using false when it is missing.
                host.Attributes.Append( XmlUtils.CreateAttribute( doc, "LastUsed", h.LastUsed ) );

                hosts.AppendChild( host );
            }
            
            settings.AppendChild( hosts );
            doc.AppendChild( settings );

            // The old file is handed to FileUtils.NukeFile before doc.Save writes the new one.
            if( File.Exists( SavePath ) )
                FileUtils.NukeFile( SavePath );

            doc.Save( SavePath );
        }
        
        private bool Load()
        {
            // A missing file counts as success with an empty list, so the first run starts
            // cleanly.
            if( !File.Exists( SavePath ) )
                return true;

            XmlDocument doc = new XmlDocument();
            try
            {
                doc.Load( SavePath );
                var hostElements = doc.SelectNodes( "//Settings/Hosts/Host" );
                if( hostElements != null )
                {
                    foreach( XmlNode host in hostElements )
                    {
                        // Hosts are appended in file order, and HostList later returns them in
                        // that same order.
                        _Hosts.Add( 
                            new Host() 
                            { 
                                IP = XmlUtils.GetAttribute( host, "IP" ), 
                                Login = XmlUtils.GetAttribute( host, "Login" ), 
                                Password = Encryption.DecryptString( XmlUtils.GetAttribute( host, "Password" ), EncKey, EncKey ),
                                LastUsed = XmlUtils.GetAttribute<bool>( host, "LastUsed", false )
                            } );
                    }
                }
            }
            catch( Exception )
            {
                // Any failure while reading, parsing or decrypting the file ends here, and
                // Instance then throws.
                return false;
            }

            return true;
        }
    }
}
