// Stand-in for the Kiss framework's JSON serializer: hands on to System.Web.Extensions'.
using System;

namespace Kiss.Json
{
    public class JavaScriptSerializer : System.Web.Script.Serialization.JavaScriptSerializer
    {
        public object Deserialize(Type targetType, string input)
        {
            return Deserialize(input, targetType);
        }
    }
}
