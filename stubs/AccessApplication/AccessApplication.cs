// Stand-in for the Access application (ProgID Access.Application) that FileMaker's AccessApplication drives late-bound: runs the SQL it is given against the database file, written as an SQLite database (Mono.Data.Sqlite).
using System.Runtime.InteropServices;
using Mono.Data.Sqlite;

namespace Microsoft.Office.Interop.Access
{
    [ProgId("Access.Application")]
    public class Application
    {
        private SqliteConnection connection;

        public Application()
        {
            DoCmd = new DoCmd(this);
        }

        public DoCmd DoCmd { get; private set; }

        public void NewCurrentDatabase(string filepath, object FileFormat = null, object Template = null)
        {
            SqliteConnection.CreateFile(filepath);
            OpenCurrentDatabase(filepath, false, Template);
        }

        public void OpenCurrentDatabase(string filepath, object Exclusive = null, object bstrPassword = null)
        {
            // like Access, outside any .NET transaction of the caller's thread (Mono's WCF can leave one behind on a pool thread)
            connection = new SqliteConnection("Data Source=" + filepath + ";Enlist=N");
            var opener = new System.Threading.Thread(connection.Open);
            opener.Start();
            opener.Join();
        }

        public void CloseCurrentDatabase()
        {
            connection.Close();
            connection = null;
        }

        internal void RunSQL(string sql)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
        }
    }

    public class DoCmd
    {
        private readonly Application application;

        internal DoCmd(Application application)
        {
            this.application = application;
        }

        public void RunSQL(string SQLStatement)
        {
            application.RunSQL(SQLStatement);
        }
    }
}
