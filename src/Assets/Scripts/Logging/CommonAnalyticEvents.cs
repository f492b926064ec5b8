using System.Linq;
using System.Reflection;

/// <summary>
/// Analytics parameters that every game shares, in groups: a group is a class whose string constants are its
/// parameter names (GROUP_ID is the group's prefix).
/// </summary>
public static class CommonAnalyticEvents
{
    public class ClientParameters
    {
        public const string GROUP_ID = "client:";
        public const string player_id = "client:player_id";
        public const string player_local_id = "client:player_local_id";
    }

    /// <summary>
    /// The parameter names of a group.
    /// </summary>
    public class ParameterGroupConfig<T>
    {
        public static readonly ParameterGroupConfig<T> Instance = new ParameterGroupConfig<T>();

        public readonly string[] All;

        private ParameterGroupConfig()
        {
            All = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.IsLiteral && field.FieldType == typeof(string) && field.Name != "GROUP_ID")
                .Select(field => (string)field.GetRawConstantValue())
                .ToArray();
        }
    }
}
