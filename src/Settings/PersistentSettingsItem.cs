/*
 * Stores one setting's persisted value with two rules, one computing the value and one validating
 * it, plus changed flags for each. Each rule is kept both as an expression tree and as a compiled
 * delegate; assigning a new expression clears the delegate through ManagePropertyChanged, and the
 * matching Function getter recompiles it on the next read. Rules can arrive as expressions, as
 * expressions with ready delegates, or as JSON text that Serialize.Linq turns back into
 * expressions. AsSettingsBaseItemMetadata evaluates the metadata's flag rules against a context
 * built from this item and the aggregated settings.
 */
using System;
using System.Linq.Expressions;
using Torritix.Asimov.FrameworkCore;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Name = Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsName;
using BaseItemMetadata = Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsBaseItemMetadata;
using ItemMetadata = Torritix.Enterprise.Client.Framework.Settings.PersistentSettingsItemMetadata;
using Serialize.Linq.Serializers;
using Serialize.Linq.Nodes;
using static Torritix.Enterprise.Client.Framework.Settings.PersistentSettingsItemMetadata;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal class PersistentSettingsItem : ManagePropertyChanged
    {
        /// <summary>
        /// Default value rule returns the stored Value unchanged; the delegate twin below avoids
        /// compiling it for each item.
        /// </summary>
        public static readonly Expression<ValueHandler> DEFAULT_VALUE_EXPRESSION = context => context.Item.Value;

        public static readonly ValueHandler DEFAULT_VALUE_FUNCTION = context => context.Item.Value;

        /// <summary>
        /// Default validation rule returns null, giving no verdict either way.
        /// </summary>
        public static readonly Expression<ValidationHandler> DEFAULT_IS_VALID_EXPRESSION = value => default(Nullable<bool>);

        public static readonly ValidationHandler DEFAULT_IS_VALID_FUNCTION = new ValidationHandler(value => default(Nullable<bool>));

        private Name _Name;

        private object _Value;

        /// <summary>
        /// Set true by any assignment to Value, whatever the value; only the constructors leave it
        /// false.
        /// </summary>
        private bool _IsValueChanged;

        private Expression<ValueHandler> _ValueExpression;

        private ValueHandler _ValueFunction;

        private bool _IsValueExpressionChanged;

        private Expression<ValidationHandler> _IsValidExpression;

        private ValidationHandler _IsValidFunction;

        private bool _IsIsValidExpressionChanged;

        public Name Name
        {
            get { return _Name; }
            protected set { _Name = value; }
        }

        public object Value
        {
            get { return _Value; }
            set { this.SetValue(out _IsValueChanged, out _Value, value); }
        }

        public bool IsValueChanged { get { return _IsValueChanged; } }

        public Expression<ValueHandler> ValueExpression
        {
            get { return _ValueExpression; }
            set { this.SetValue(out _IsValueExpressionChanged, out _ValueFunction, out _ValueExpression, value); }
        }

        public ValueHandler ValueFunction
        {
            // Compiles the expression only when the cached delegate is null, which happens after
            // the expression setter runs or when a constructor got no delegate; the result is
            // reused until the next assignment.
            get { return _ValueFunction ?? (_ValueFunction = _ValueExpression.Compile()); }
        }

        public bool IsValueExpressionChanged { get { return _IsValueExpressionChanged; } }

        public Expression<ValidationHandler> IsValidExpression
        {
            get { return _IsValidExpression; }
            set { this.SetValue(out _IsIsValidExpressionChanged, out _IsValidFunction, out _IsValidExpression, value); }
        }

        public ValidationHandler IsValidFunction
        {
            get { return _IsValidFunction ?? (_IsValidFunction = _IsValidExpression.Compile()); }
        }

        public bool IsIsValidExpressionChanged { get { return _IsIsValidExpressionChanged; } }

        public ItemMetadata Metadata { get; private set; }

        public PersistentSettingsItem(Name name, object value, ItemMetadata metadata)
        {
            _Name = name;

            _Value = value;

            _ValueExpression = DEFAULT_VALUE_EXPRESSION;

            _ValueFunction = DEFAULT_VALUE_FUNCTION;

            _IsValidExpression = DEFAULT_IS_VALID_EXPRESSION;

            _IsValidFunction = DEFAULT_IS_VALID_FUNCTION;

            Metadata = metadata;
        }

        /// <summary>
        /// Leaves both delegates null, so each is compiled from its expression on the first read of
        /// ValueFunction or IsValidFunction.
        /// </summary>
        public PersistentSettingsItem(Name name, object value,
            Expression<ValueHandler> valueExpression,
            Expression<ValidationHandler> isValidExpression,
            ItemMetadata metadata)
        {
            _Name = name;

            _Value = value;

            _ValueExpression = valueExpression;

            _IsValidExpression = isValidExpression;

            Metadata = metadata;
        }

        /// <summary>
        /// Takes the delegates as given, without checking that they match the expressions.
        /// </summary>
        public PersistentSettingsItem(Name name, object value,
            Expression<ValueHandler> valueExpression,
            ValueHandler valueFunction,
            Expression<ValidationHandler> isValidExpression,
            ValidationHandler isValidFunction,
            ItemMetadata metadata)
        {
            _Name = name;

            _Value = value;

            _ValueExpression = valueExpression;

            _ValueFunction = valueFunction;

            _IsValidExpression = isValidExpression;

            _IsValidFunction = isValidFunction;

            Metadata = metadata;
        }

        /// <summary>
        /// Rebuilds both rules from their Serialize.Linq JSON form; the delegates start null and
        /// compile lazily, as in the expression constructor.
        /// </summary>
        public PersistentSettingsItem(Name name, object value,
            string valueExpression,
            string isValidExpression,
            ItemMetadata metadata)
        {
            JsonSerializer serializer = new JsonSerializer();

            _Name = name;

            _Value = value;

            _ValueExpression = serializer.Deserialize<ExpressionNode>(valueExpression).ToExpression<ValueHandler>();

            _IsValidExpression = serializer.Deserialize<ExpressionNode>(isValidExpression).ToExpression<ValidationHandler>();

            Metadata = metadata;
        }

        internal BaseItemMetadata AsSettingsBaseItemMetadata(IAggregatedSettings aggregatedSettings)
        {
            SettingsModifierContext context = new SettingsModifierContext(aggregatedSettings, this);

            // Description and supported values are copied as stored, while the read-only, internal
            // and locked flags are computed now by running each flag rule on the context; with the
            // default rules they equal the stored booleans.
            return new BaseItemMetadata(Metadata.Description, Metadata.SupportedValues, Metadata.IsReadOnlyFunction(context), Metadata.IsInternalFunction(context), Metadata.IsLockedFunction(context));
        }
    }
}
