// Stands in for MySqlClientSchemaCollectionNames, which the served MySql.Data 8.0.31 does not hold.
namespace MySql.Data.MySqlClient
{
    /// <summary>
    /// Schema collection name that MySqlConnection.GetSchema accepts.
    /// </summary>
    public static class MySqlClientSchemaCollectionNames
    {
        public const string Tables = "Tables";
    }
}
