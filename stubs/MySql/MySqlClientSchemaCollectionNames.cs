// Stands in for MySqlClientSchemaCollectionNames, which the served MySql.Data 8.0.31 does not hold.
namespace MySql.Data.MySqlClient
{
    /// <summary>
    /// Schema collection names that MySqlConnection.GetSchema accepts.
    /// </summary>
    public static class MySqlClientSchemaCollectionNames
    {
        public const string Databases = "Databases";
        public const string Tables = "Tables";
    }
}
