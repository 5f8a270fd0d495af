using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Evmeria.Orpheus.Service.CommonData
{
    /// <summary>
    /// Reads the Regulator's database named by the Evmeria connection string. Each reader closes
    /// its connection when it is closed.
    /// </summary>
    public class CommonAccess
    {
        public SqlDataReader GetLoaderTypes()
        {
            return ExecuteReader(new SqlCommand("SELECT LoaderTypeID, Name FROM LoaderType"));
        }

        public SqlDataReader GetControlSources(int loaderTypeID)
        {
            SqlCommand cmd = new SqlCommand("SELECT ControlSourceID, Name, Source FROM ControlSource WHERE LoaderTypeID = @LoaderTypeID");
            cmd.Parameters.AddWithValue("@LoaderTypeID", loaderTypeID);
            return ExecuteReader(cmd);
        }

        private SqlDataReader ExecuteReader(SqlCommand cmd)
        {
            cmd.Connection = new SqlConnection(ConfigurationManager.ConnectionStrings["Evmeria"].ConnectionString);
            cmd.Connection.Open();
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }
    }
}
