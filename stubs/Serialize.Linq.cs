// Plain stand-in for the package Serialize.Linq, which no registry serves here. Only the string
// constructors of PersistentSettingsItem(Metadata) call it, and nothing calls those; a reader of
// its JSON would outgrow both callers, so every call says it is not supported.
using System;
using System.Linq.Expressions;

namespace Serialize.Linq.Serializers
{
    public class JsonSerializer
    {
        public T Deserialize<T>(string text)
        {
            throw new NotSupportedException("Serialize.Linq is not available: expressions can't be read from JSON text");
        }
    }
}

namespace Serialize.Linq.Nodes
{
    public class ExpressionNode
    {
        public Expression<T> ToExpression<T>()
        {
            throw new NotSupportedException("Serialize.Linq is not available: expression nodes can't be turned into expressions");
        }
    }
}
