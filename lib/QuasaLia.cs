/*
 * Holds plain data classes for projects and users, a static SQLite helper and the data-access
 * classes built on it. Each data-access method passes its SQL and arguments to DbHelper. DbHelper
 * binds the arguments as @p0, @p1 and so on, opens a new connection for the call, and returns
 * either the first column of the first row or that row mapped onto a new model. An error logger
 * appends exceptions to error.log in the AppDomain's DataDirectory folder.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Mono.Data.Sqlite;

namespace QuasaLia.WAModel.Projects
{
    public class Project
    {
        public int ProjectID;
        public string ProjectName;
        public int UserID;
        public string CityCode;
        public int CategoryID;
        public string CategoryDesc;
    }
}

namespace QuasaLia.WAModel.Users
{
    public class User
    {
        public int UserID;
        public string NickName;
        public string Email;
        public string ContactEmail;
        public string Password;
        public DateTime RegisterTime;
        public string HomepageAddress;
        public bool CommentStataus;
        public bool MessageStatus;
    }
}

namespace QuasaLia.WACommon.Log
{
    public static class Logger
    {
        public static void WriteErrorLog(Exception ex)
        {
            // DataDirectory must already be set on the AppDomain, as the tests do, because
            // Path.Combine throws on a null path.
            string log = Path.Combine((string)AppDomain.CurrentDomain.GetData("DataDirectory"), "error.log");
            File.AppendAllText(log, DateTime.Now + " " + ex + "\n");
        }
    }
}

namespace QuasaLia.WACommon.Security
{
    public class MD5Encryptor
    {
        public string MD5HashFromString(string text)
        {
            byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
            // MD5 gives 16 bytes, so dropping the dashes leaves 32 lowercase hex characters.
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
    }
}

namespace WACommon.Web
{
    public class SysUser
    {
        public int UserId;
        public string UserName;
        public string DisplayName;
        public bool IsAuthenticated;
        public string HomepageAddress;
    }
}

namespace QuasaLia.WADAL
{
    public static class DbHelper
    {
        public const string ConnectionString = "Data Source=|DataDirectory|WA.db";

        public static object Scalar(string sql, params object[] args)
        {
            // Null means no row. A SQL NULL comes back as DBNull, not null, and disposing the
            // reader also closes its connection.
            using (SqliteDataReader reader = Reader(sql, args))
                return reader.Read() ? reader[0] : null;
        }

        /// <summary>
        /// Columns map to public fields of the same name. NULL columns are skipped, so the field
        /// keeps its default. Convert.ChangeType turns SQLite's Int64 into the field's int. With no
        /// row, the method returns default(T), which is null for these classes.
        /// </summary>
        public static T Model<T>(string sql, params object[] args) where T : new()
        {
            using (SqliteDataReader reader = Reader(sql, args))
            {
                if (!reader.Read())
                    return default(T);
                T model = new T();
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    FieldInfo field = typeof(T).GetField(reader.GetName(i));
                    if (!reader.IsDBNull(i))
                        field.SetValue(model, Convert.ChangeType(reader[i], field.FieldType));
                }
                return model;
            }
        }

        private static SqliteDataReader Reader(string sql, object[] args)
        {
            // The connection is not disposed here. CommandBehavior.CloseConnection hands it to the
            // reader, so callers must dispose the reader.
            SqliteConnection conn = new SqliteConnection(ConnectionString);
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            // Binding is by position: args[0] is @p0, args[1] is @p1.
            for (int i = 0; i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, args[i]);
            conn.Open();
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
    }
}

namespace QuasaLia.WADAL.Projects
{
    public class Project
    {
        public WAModel.Projects.Project GetModel(int projectID)
        {
            return DbHelper.Model<WAModel.Projects.Project>("SELECT * FROM projects WHERE ProjectID = @p0", projectID);
        }
    }
}

namespace QuasaLia.WADAL.Users
{
    public class User
    {
        public WAModel.Users.User GetModel(int userID)
        {
            return DbHelper.Model<WAModel.Users.User>("SELECT * FROM users WHERE UserID = @p0", userID);
        }

        public bool NickNameExist(string nickName)
        {
            return DbHelper.Scalar("SELECT 1 FROM users WHERE NickName = @p0", nickName) != null;
        }

        public bool EmailExist(string email)
        {
            return DbHelper.Scalar("SELECT 1 FROM users WHERE Email = @p0", email) != null;
        }

        public int Add(WAModel.Users.User u)
        {
            // NULL lets SQLite assign the row key, and last_insert_rowid() supplies the new
            // UserID. The eight values must follow the table's column order.
            return Convert.ToInt32(DbHelper.Scalar("INSERT INTO users VALUES (NULL, @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7); SELECT last_insert_rowid()",
                u.NickName, u.Email, u.ContactEmail, u.Password, u.RegisterTime, u.HomepageAddress, u.CommentStataus, u.MessageStatus));
        }
    }
}

namespace QuasaLia.WADAL.Common
{
    public class Location
    {
        public string GetLocationByCityID(string cityCode)
        {
            // Returns null when no location has this code.
            return (string)DbHelper.Scalar("SELECT CityName FROM locations WHERE CityCode = @p0", cityCode);
        }
    }
}
