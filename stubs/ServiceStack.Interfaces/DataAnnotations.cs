// Stand-in for the ServiceStack.DataAnnotations attributes the model classes carry (the package
// is not served here). They are plain markers; the Dapper.SimpleCRUD replacement reads [Ignore].
using System;

namespace ServiceStack.DataAnnotations
{
    /// <summary>Keeps a property out of the table's columns.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class IgnoreAttribute : Attribute { }

    /// <summary>Marks a column as computed.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ComputeAttribute : Attribute { }

    /// <summary>Marks a key the database generates.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class AutoIncrementAttribute : Attribute { }
}
