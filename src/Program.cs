/*
 * Loads the stored host settings, runs the one command named by the first argument, and reports
 * the outcome as an exit code. The exit code is 0 on success, 1 when the settings cannot be loaded
 * or a host is not found, and 2 for any other command or argument count.
 */
using System;
using System.IO;

namespace BaytechControl
{
    class Program
    {
        static int Main( string[] args )
        {
            Settings settings;
            // If loading fails with InvalidDataException, its message goes to stderr and the
            // program stops with 1 before any command runs.
            try
            {
                settings = Settings.Instance;
            }
            catch( InvalidDataException e )
            {
                Console.Error.WriteLine( e.Message );
                return 1;
            }

            // With no arguments the command is null, which matches no branch and so prints the
            // usage.
            string command = args.Length > 0 ? args[ 0 ] : null;

            // Each command needs an exact argument count: "add hostA admin" has three arguments
            // and falls through to usage with exit 2.
            if( command == "add" && args.Length == 4 )
                settings.AddHost( args[ 1 ], args[ 2 ], args[ 3 ] );
            else if( command == "remove" && args.Length == 2 )
                settings.RemoveHost( args[ 1 ] );
            else if( command == "list" && args.Length == 1 )
            {
                foreach( var ip in settings.HostList )
                    Console.WriteLine( ip );
            }
            else if( command == "show" && args.Length <= 2 )
            {
                // Without an address, show uses the last host instead of a named one.
                var host = args.Length == 2 ? settings.GetHost( args[ 1 ] ) : settings.GetLastHost();
                if( host == null )
                {
                    Console.Error.WriteLine( "No such host." );
                    return 1;
                }

                // The host is printed through its ToString, followed by the login and password in
                // plain text.
                Console.WriteLine( "{0} {1} {2}", host, host.Login, host.Password );
            }
            else
            {
                Console.Error.WriteLine( "Usage: BaytechControl add IP LOGIN PASSWORD | remove IP | list | show [IP]" );
                return 2;
            }

            return 0;
        }
    }
}
