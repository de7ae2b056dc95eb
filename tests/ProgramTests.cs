/*
 * Runs the built program as a separate dotnet process for each call and checks its exit code,
 * stdout and stderr. Each test points XDG_CONFIG_HOME at its own temporary directory, and the
 * tests read BaytechControlHosts.cfg from there. Steps within a test therefore share stored hosts,
 * while separate tests start empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BaytechControl.Tests
{
    // Settings.Instance loads once a process: each run is the built program in a process of its own.
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh directory, which
        /// Dispose deletes recursively.
        /// </summary>
        private readonly string _config = Directory.CreateTempSubdirectory().FullName;

        public void Dispose()
        {
            Directory.Delete( _config, true );
        }

        private (int Code, string Out, string Error) Run( params string[] args )
        {
            var info = new ProcessStartInfo( "dotnet" ) { RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add( Path.Combine( AppContext.BaseDirectory, "BaytechControl.dll" ) );
            foreach( var arg in args )
                info.ArgumentList.Add( arg );
            info.Environment[ "XDG_CONFIG_HOME" ] = _config;

            using( var process = Process.Start( info ) )
            {
                // Both streams are read to the end before WaitForExit, so the child is not left
                // blocked writing to a full pipe.
                string output = process.StandardOutput.ReadToEnd();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                return ( process.ExitCode, output, error );
            }
        }

        [Fact]
        public void AddedHostsAreListedShownAndKeptWithEncryptedPasswords()
        {
            Run( "add", "hostA", "admin", "secretA" );
            Run( "add", "127.0.0.2", "root", "secretB" );

            // The expected text assumes Console.WriteLine ends lines with "\n". Hosts are listed
            // in the order they were added.
            Assert.Equal( ( 0, "hostA\n127.0.0.2\n", "" ), Run( "list" ) );
            // "HOSTA" finds hostA, so lookup ignores case while show prints the stored spelling.
            Assert.Equal( "hostA admin secretA\n", Run( "show", "HOSTA" ).Out );
            Assert.Equal( "127.0.0.2 root secretB\n", Run( "show" ).Out );
            string file = File.ReadAllText( Path.Combine( _config, "BaytechControlHosts.cfg" ) );
            // The passwords must not appear in plain text anywhere in the stored file.
            Assert.DoesNotContain( "secret", file );
        }

        [Fact]
        public void AddingAStoredAddressReplacesItsCredentialsAndMakesItLastUsed()
        {
            Run( "add", "hostA", "admin", "old" );
            Run( "add", "hostB", "root", "other" );
            Run( "add", "HOSTA", "operator", "new" );

            // Re-adding with different case keeps the original spelling and position in the list.
            Assert.Equal( "hostA\nhostB\n", Run( "list" ).Out );
            // It also takes the new credentials and becomes the host shown by a bare show.
            Assert.Equal( "hostA operator new\n", Run( "show" ).Out );
        }

        [Fact]
        public void RemovedHostIsGoneAndUnknownRemoveChangesNothing()
        {
            Run( "add", "hostA", "admin", "a" );
            Run( "add", "hostB", "root", "b" );

            Assert.Equal( ( 0, "", "" ), Run( "remove", "hostb" ) );
            // Only the unchanged list is checked afterwards; this call's exit code is not
            // asserted.
            Run( "remove", "hostC" );
            Assert.Equal( "hostA\n", Run( "list" ).Out );
            Assert.Equal( ( 1, "", "No such host.\n" ), Run( "show", "hostB" ) );
            // hostB was added last; once it is removed, a bare show exits with 1.
            Assert.Equal( 1, Run( "show" ).Code );
        }

        [Fact]
        public void SettingsFileThatIsNotXmlIsKeptAndRefused()
        {
            string file = Path.Combine( _config, "BaytechControlHosts.cfg" );
            File.WriteAllText( file, "not xml" );

            Assert.Equal( 1, Run( "add", "hostA", "admin", "a" ).Code );
            // The refused add leaves the file content exactly as it was written.
            Assert.Equal( "not xml", File.ReadAllText( file ) );
        }

        [Fact]
        public void MissingOrUnknownArgumentsPrintUsage()
        {
            Assert.Equal( 2, Run().Code );
            // An unknown command gets the usage text on stderr.
            Assert.StartsWith( "Usage:", Run( "connect" ).Error );
        }
    }
}
