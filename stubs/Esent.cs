// Stand-in for Microsoft.Isam.Esent.Interop (ManagedEsent), the binding of Windows' ESENT engine, which
// no package registry serves. It has only what frmEdge calls. A database is a UTF-8 text file at the
// database path (format in README.md): each table is a line "[Name]", a line of tab-separated column
// names, then one line per record with each column's raw bytes in hex, tab-separated. Changes are kept
// in memory until JetCommitTransaction writes the file; JetRollback reads it back. Page size, log and
// temp paths, instances and sessions are only accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Microsoft.Isam.Esent.Interop
{
    internal enum JET_DbInfo { PageSize }
    internal enum JET_param { BaseName, LogFileSize, LogFilePath, TempPath, SystemPath, CircularLog }
    internal enum JET_Move { First, Next }
    internal enum JET_prep { ReplaceNoLock }
    internal enum AttachDatabaseGrbit { None }
    internal enum OpenDatabaseGrbit { None }
    internal enum CloseDatabaseGrbit { None }
    internal enum CommitTransactionGrbit { None }
    internal enum RollbackTransactionGrbit { None }
    internal enum EndSessionGrbit { None }
    internal enum OpenTableGrbit { Sequential }
    internal enum SetTableSequentialGrbit { None }
    internal enum MoveGrbit { None }
    internal enum RetrieveColumnGrbit { None }
    internal enum SetColumnGrbit { None }

    internal record struct JET_INSTANCE(int Value) { public static JET_INSTANCE Nil => default; }
    internal record struct JET_SESID(Database Database) { public static JET_SESID Nil => default; }
    internal record struct JET_DBID(Database Database) { public static JET_DBID Nil => default; }
    internal record struct JET_TABLEID(Cursor Cursor) { public static JET_TABLEID Nil => default; }
    internal record struct JET_COLUMNID(int Index);

    internal class JET_COLUMNBASE
    {
        public JET_COLUMNID columnid;
    }

    internal class JET_RETINFO
    {
        public int itagSequence;
    }

    internal static class SystemParameters
    {
        public static int DatabasePageSize { get; set; }
    }

    internal class EsentNoCurrentRecordException : Exception
    {
        public EsentNoCurrentRecordException() : base("No current record") { }
    }

    /// <summary>
    /// The tables of one database file, read whole and written whole.
    /// </summary>
    internal class Database
    {
        public string Path;
        public Dictionary<string, (List<string> Columns, List<byte[][]> Records)> Tables = new();

        public void Load()
        {
            Tables.Clear();
            string name = null;
            foreach (string line in File.ReadAllLines(Path, Encoding.UTF8).Where(l => l.Length > 0))
            {
                if (line.StartsWith("["))
                {
                    name = line.Trim('[', ']');
                    Tables[name] = (null, new List<byte[][]>());
                }
                else if (Tables[name].Columns == null)
                {
                    Tables[name] = (line.Split('\t').ToList(), Tables[name].Records);
                }
                else
                {
                    Tables[name].Records.Add(line.Split('\t').Select(hex => Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray()).ToArray());
                }
            }
        }

        public void Save()
        {
            StringBuilder sb = new();
            foreach (var table in Tables)
            {
                sb.Append('[').Append(table.Key).Append("]\n").Append(string.Join("\t", table.Value.Columns)).Append('\n');
                foreach (byte[][] record in table.Value.Records)
                {
                    sb.Append(string.Join("\t", record.Select(value => BitConverter.ToString(value).Replace("-", "")))).Append('\n');
                }
            }
            File.WriteAllText(Path, sb.ToString(), new UTF8Encoding(false));
        }
    }

    /// <summary>
    /// A table opened on a database, with the record under the cursor and an update being prepared.
    /// </summary>
    internal class Cursor
    {
        public List<byte[][]> Records;
        public int Position = -1;
        public byte[][] Update;
    }

    internal static class Api
    {
        /// <summary>
        /// Always reports 32768 whatever the file holds, unlike ESENT, which reads the page size
        /// from the database file.
        /// </summary>
        public static void JetGetDatabaseFileInfo(string databaseName, out int value, JET_DbInfo infoLevel) => value = 32768;

        public static void JetCreateInstance(out JET_INSTANCE instance, string name) => instance = new JET_INSTANCE(1);

        public static void JetSetSystemParameter(JET_INSTANCE instance, JET_SESID sesid, JET_param paramid, int paramValue, string paramString) { }

        public static void JetInit(ref JET_INSTANCE instance) { }

        public static void JetTerm(JET_INSTANCE instance) { }

        /// <summary>
        /// Each session gets its own Database, filled only by JetAttachDatabase on that session. In
        /// ESENT, the sessions of one instance share the attached databases.
        /// </summary>
        public static void JetBeginSession(JET_INSTANCE instance, out JET_SESID sesid, string username, string password) => sesid = new JET_SESID(new Database());

        public static void JetEndSession(JET_SESID sesid, EndSessionGrbit grbit) { }

        public static void JetAttachDatabase(JET_SESID sesid, string database, AttachDatabaseGrbit grbit)
        {
            sesid.Database.Path = database;
            sesid.Database.Load();
        }

        public static void JetDetachDatabase(JET_SESID sesid, string database) { }

        public static void JetOpenDatabase(JET_SESID sesid, string database, string connect, out JET_DBID dbid, OpenDatabaseGrbit grbit) => dbid = new JET_DBID(sesid.Database);

        public static void JetCloseDatabase(JET_SESID sesid, JET_DBID dbid, CloseDatabaseGrbit grbit) { }

        public static void JetBeginTransaction(JET_SESID sesid) { }

        public static void JetCommitTransaction(JET_SESID sesid, CommitTransactionGrbit grbit) => sesid.Database.Save();

        /// <summary>
        /// Rereads the whole file, so any cursor still open keeps pointing at the old record lists.
        /// ESENT instead undoes only the transaction's changes and keeps cursors valid.
        /// </summary>
        public static void JetRollback(JET_SESID sesid, RollbackTransactionGrbit grbit) => sesid.Database.Load();

        public static void JetGetColumnInfo(JET_SESID sesid, JET_DBID dbid, string tablename, string columnName, out JET_COLUMNBASE columnbase)
        {
            // A missing column throws KeyNotFoundException here, and so does a missing table
            // through the dictionary. ManagedEsent throws its Esent exception types for both.
            int index = dbid.Database.Tables[tablename].Columns.IndexOf(columnName);
            if (index < 0)
            {
                throw new KeyNotFoundException("Column not found: " + columnName);
            }
            columnbase = new JET_COLUMNBASE { columnid = new JET_COLUMNID(index) };
        }

        public static void JetOpenTable(JET_SESID sesid, JET_DBID dbid, string tablename, byte[] parameters, int parametersLength, OpenTableGrbit grbit, out JET_TABLEID tableid)
            => tableid = new JET_TABLEID(new Cursor { Records = dbid.Database.Tables[tablename].Records });

        public static void JetSetTableSequential(JET_SESID sesid, JET_TABLEID tableid, SetTableSequentialGrbit grbit) { }

        public static void JetCloseTable(JET_SESID sesid, JET_TABLEID tableid) { }

        public static void JetMove(JET_SESID sesid, JET_TABLEID tableid, JET_Move numRows, MoveGrbit grbit)
        {
            Cursor cursor = tableid.Cursor;
            cursor.Position = numRows == JET_Move.First ? 0 : cursor.Position + 1;
            if (cursor.Position >= cursor.Records.Count)
            {
                throw new EsentNoCurrentRecordException();
            }
        }

        public static void JetRetrieveColumn(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid, byte[] data, int dataSize, out int actualDataSize, RetrieveColumnGrbit grbit, JET_RETINFO retinfo)
        {
            byte[] value = tableid.Cursor.Records[tableid.Cursor.Position][columnid.Index];
            Array.Copy(value, data, Math.Min(value.Length, dataSize));
            actualDataSize = value.Length;
        }

        public static void JetPrepareUpdate(JET_SESID sesid, JET_TABLEID tableid, JET_prep prep)
            => tableid.Cursor.Update = (byte[][])tableid.Cursor.Records[tableid.Cursor.Position].Clone();

        public static void JetSetColumn(JET_SESID sesid, JET_TABLEID tableid, JET_COLUMNID columnid, byte[] data, int dataSize, SetColumnGrbit grbit, object setinfo)
            => tableid.Cursor.Update[columnid.Index] = data.Take(dataSize).ToArray();

        public static void JetUpdate(JET_SESID sesid, JET_TABLEID tableid)
        {
            tableid.Cursor.Records[tableid.Cursor.Position] = tableid.Cursor.Update;
            tableid.Cursor.Update = null;
        }
    }
}
