/*
 * Holds a setting's description, supported values and three flags (read-only, internal and
 * locked), each flag with a rule that can derive its effective value from a
 * SettingsModifierContext. Every field has a changed flag that its setter sets through
 * ManagePropertyChanged, and each rule is kept as an expression tree plus a cached compiled
 * delegate that is cleared when the expression is replaced and rebuilt on the next read.
 * Constructors accept plain flags with default rules, explicit expressions, expressions with
 * matching delegates, or rule expressions as Serialize.Linq JSON text. Update overwrites the plain
 * fields from optional arguments and leaves the rules alone.
 */
using Torritix.Asimov.FrameworkCore;
using Serialize.Linq.Nodes;
using Serialize.Linq.Serializers;
using System.Linq.Expressions;
using static Torritix.Enterprise.Client.Framework.Settings.PersistentSettingsItemMetadata;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal class PersistentSettingsItemMetadata : ManagePropertyChanged
    {
        /// <summary>
        /// Default flag rules read the stored boolean back through context.Item.Metadata, so unless
        /// replaced a computed flag equals the plain field; each rule also has a prebuilt delegate
        /// twin so the defaults never need compiling.
        /// </summary>
        public static readonly Expression<FlagHandler> DEFAULT_IS_READ_ONLY_EXPRESSION = context => context.Item.Metadata.IsReadOnly;

        public static readonly FlagHandler DEFAULT_IS_READ_ONLY_FUNCTION = context => context.Item.Metadata.IsReadOnly;

        public static readonly Expression<FlagHandler> DEFAULT_IS_INTERNAL_EXPRESSION = context => context.Item.Metadata.IsInternal;

        public static readonly FlagHandler DEFAULT_IS_INTERNAL_FUNCTION = context => context.Item.Metadata.IsInternal;

        public static readonly Expression<FlagHandler> DEFAULT_IS_LOCKED_EXPRESSION = context => context.Item.Metadata.IsLocked;

        public static readonly FlagHandler DEFAULT_IS_LOCKED_FUNCTION = context => context.Item.Metadata.IsLocked;

        private string _Description;

        /// <summary>
        /// Each changed field starts false and turns true on any assignment through its property
        /// setter, even of an equal value; constructors write the backing fields directly and leave
        /// these flags false.
        /// </summary>
        private bool _IsDescriptionChanged;

        private string[] _SupportedValues;

        private bool _IsSupportedValuesChanged;

        private bool _IsReadOnly;

        private bool _IsIsReadOnlyChanged;

        /// <summary>
        /// A null delegate beside this expression means the expression is compiled on the next read
        /// of IsReadOnlyFunction.
        /// </summary>
        private Expression<FlagHandler> _IsReadOnlyExpression;

        private FlagHandler _IsReadOnlyFunction;

        private bool _IsIsReadOnlyExpressionChanged;

        private bool _IsInternal;

        private bool _IsIsInternalChanged;

        private Expression<FlagHandler> _IsInternalExpression;

        private FlagHandler _IsInternalFunction;

        private bool _IsIsInternalExpressionChanged;

        private bool _IsLocked;

        private bool _IsIsLockedChanged;

        private Expression<FlagHandler> _IsLockedExpression;

        private FlagHandler _IsLockedFunction;

        private bool _IsIsLockedExpressionChanged;

        public string Description
        {
            get { return _Description; }
            set { this.SetValue(out _IsDescriptionChanged, out _Description, value); }
        }

        public bool IsDescriptionChanged { get { return _IsDescriptionChanged; } }

        public string[] SupportedValues
        {
            get { return _SupportedValues; }
            // The array is stored by reference, so later changes to the caller's array show
            // through this property.
            set { this.SetValue(out _IsSupportedValuesChanged, out _SupportedValues, value); }
        }

        public bool IsSupportedValuesChanged { get { return _IsSupportedValuesChanged; } }

        /// <summary>
        /// Plain stored flag; the effective value comes from IsReadOnlyFunction, whose default rule
        /// returns this field.
        /// </summary>
        public bool IsReadOnly
        {
            get { return _IsReadOnly; }
            set { this.SetValue(out _IsIsReadOnlyChanged, out _IsReadOnly, value); }
        }

        public bool IsIsReadOnlyChanged { get { return _IsIsReadOnlyChanged; } }

        public Expression<FlagHandler> IsReadOnlyExpression
        {
            get { return _IsReadOnlyExpression; }
            // Passing the new expression also nulls _IsReadOnlyFunction, dropping any delegate
            // built from the old rule.
            set { this.SetValue(out _IsIsReadOnlyExpressionChanged, out _IsReadOnlyFunction, out _IsReadOnlyExpression, value); }
        }

        public FlagHandler IsReadOnlyFunction
        {
            // Lazily compiles the current expression and caches it; for example, after
            // IsReadOnlyExpression is set to context => true, the first read compiles it and later
            // reads reuse that delegate.
            get { return _IsReadOnlyFunction ?? (_IsReadOnlyFunction = _IsReadOnlyExpression.Compile()); }
        }

        public bool IsIsReadOnlyExpressionChanged { get { return _IsIsReadOnlyExpressionChanged; } }

        public bool IsInternal
        {
            get { return _IsInternal; }
            set { this.SetValue(out _IsIsInternalChanged, out _IsInternal, value); }
        }

        public bool IsIsInternalChanged { get { return _IsIsInternalChanged; } }

        /// <summary>
        /// The internal and locked rules follow the read-only pattern: setting the expression drops
        /// the cached delegate, and the getter below recompiles it on demand.
        /// </summary>
        public Expression<FlagHandler> IsInternalExpression
        {
            get { return _IsInternalExpression; }
            set { this.SetValue(out _IsIsInternalExpressionChanged, out _IsInternalFunction, out _IsInternalExpression, value); }
        }

        public FlagHandler IsInternalFunction
        {
            get { return _IsInternalFunction ?? (_IsInternalFunction = _IsInternalExpression.Compile()); }
        }

        public bool IsIsInternalExpressionChanged { get { return _IsIsInternalExpressionChanged; } }

        /// <summary>
        /// Plain locked flag; the effective lock state comes from IsLockedFunction, which by
        /// default returns it.
        /// </summary>
        public bool IsLocked
        {
            get { return _IsLocked; }
            set { this.SetValue(out _IsIsLockedChanged, out _IsLocked, value); }
        }

        public bool IsIsLockedChanged { get { return _IsIsLockedChanged; } }

        public Expression<FlagHandler> IsLockedExpression
        {
            get { return _IsLockedExpression; }
            set { this.SetValue(out _IsIsLockedExpressionChanged, out _IsLockedFunction, out _IsLockedExpression, value); }
        }

        public FlagHandler IsLockedFunction
        {
            get { return _IsLockedFunction ?? (_IsLockedFunction = _IsLockedExpression.Compile()); }
        }

        public bool IsIsLockedExpressionChanged { get { return _IsIsLockedExpressionChanged; } }

        /// <summary>
        /// Installs the default rules and their prebuilt delegates, so the computed flags start
        /// equal to the given booleans.
        /// </summary>
        public PersistentSettingsItemMetadata(string description, string[] supportedValues,
            bool isReadOnly,
            bool isInternal,
            bool isLocked)
        {
            _Description = description;

            _SupportedValues = supportedValues;

            _IsReadOnly = isReadOnly;

            _IsReadOnlyExpression = DEFAULT_IS_READ_ONLY_EXPRESSION;

            _IsReadOnlyFunction = DEFAULT_IS_READ_ONLY_FUNCTION;

            _IsInternal = isInternal;

            _IsInternalExpression = DEFAULT_IS_INTERNAL_EXPRESSION;

            _IsInternalFunction = DEFAULT_IS_INTERNAL_FUNCTION;

            _IsLocked = isLocked;

            _IsLockedExpression = DEFAULT_IS_LOCKED_EXPRESSION;

            _IsLockedFunction = DEFAULT_IS_LOCKED_FUNCTION;
        }

        /// <summary>
        /// Stores the given rule expressions and leaves all three delegates null; each is compiled
        /// on the first read of its Function property.
        /// </summary>
        public PersistentSettingsItemMetadata(string description, string[] supportedValues,
            bool isReadOnly,
            Expression<FlagHandler> isReadOnlyExpression,
            bool isInternal,
            Expression<FlagHandler> isInternalExpression,
            bool isLocked,
            Expression<FlagHandler> isLockedExpression)
        {
            _Description = description;

            _SupportedValues = supportedValues;

            _IsReadOnly = isReadOnly;

            _IsReadOnlyExpression = isReadOnlyExpression;

            _IsInternal = isInternal;

            _IsInternalExpression = isInternalExpression;

            _IsLocked = isLocked;

            _IsLockedExpression = isLockedExpression;
        }

        /// <summary>
        /// Uses the supplied delegates as the caches directly, without compiling them or comparing
        /// them to the expressions.
        /// </summary>
        public PersistentSettingsItemMetadata(string description, string[] supportedValues,
            bool isReadOnly,
            Expression<FlagHandler> isReadOnlyExpression,
            FlagHandler isReadOnlyFunction,
            bool isInternal,
            Expression<FlagHandler> isInternalExpression,
            FlagHandler isInternalFunction,
            bool isLocked,
            Expression<FlagHandler> isLockedExpression,
            FlagHandler isLockedFunction)
        {
            _Description = description;

            _SupportedValues = supportedValues;

            _IsReadOnly = isReadOnly;

            _IsReadOnlyExpression = isReadOnlyExpression;

            _IsReadOnlyFunction = isReadOnlyFunction;

            _IsInternal = isInternal;

            _IsInternalExpression = isInternalExpression;

            _IsInternalFunction = isInternalFunction;

            _IsLocked = isLocked;

            _IsLockedExpression = isLockedExpression;

            _IsLockedFunction = isLockedFunction;
        }

        /// <summary>
        /// Rebuilds the three rules from Serialize.Linq JSON through one shared JsonSerializer; the
        /// delegates start null and compile lazily.
        /// </summary>
        public PersistentSettingsItemMetadata(string description, string[] supportedValues,
            bool isReadOnly,
            string isReadOnlyExpression,
            bool isInternal,
            string isInternalExpression,
            bool isLocked,
            string isLockedExpression)
        {
            JsonSerializer serializer = new JsonSerializer();

            _Description = description;

            _SupportedValues = supportedValues;

            _IsReadOnly = isReadOnly;

            _IsReadOnlyExpression = serializer.Deserialize<ExpressionNode>(isReadOnlyExpression).ToExpression<FlagHandler>();

            _IsInternal = isInternal;

            _IsInternalExpression = serializer.Deserialize<ExpressionNode>(isInternalExpression).ToExpression<FlagHandler>();

            _IsLocked = isLocked;

            _IsLockedExpression = serializer.Deserialize<ExpressionNode>(isLockedExpression).ToExpression<FlagHandler>();
        }

        /// <summary>
        /// Each field is assigned either its new value or its current one, so omitted arguments
        /// keep the stored value. Because every assignment goes through a setter, one call marks
        /// all five changed flags true, including those for omitted arguments. For example,
        /// Update(isLocked: true) sets IsLocked to true and still flags Description as changed.
        /// </summary>
        public void Update(Optional<string> description = default(Optional<string>), Optional<string[]> supportedValues = default(Optional<string[]>),
            Optional<bool> isReadOnly = default(Optional<bool>),
            Optional<bool> isInternal = default(Optional<bool>),
            Optional<bool> isLocked = default(Optional<bool>))
        {
            Description = description.HasValue ? description.Value : Description;

            SupportedValues = supportedValues.HasValue ? supportedValues.Value : SupportedValues;

            IsReadOnly = isReadOnly.HasValue ? isReadOnly.Value : IsReadOnly;

            IsInternal = isInternal.HasValue ? isInternal.Value : IsInternal;

            IsLocked = isLocked.HasValue ? isLocked.Value : IsLocked;
        }

        /// <summary>
        /// Passes the metadata's optional values on, so only the fields it holds change; the rule
        /// expressions are left untouched.
        /// </summary>
        internal void Update(Contract.Settings.SettingsBaseItemMetadata metadata)
        {
            // A custom flag rule therefore still decides the computed flag, even when the stored
            // flag has just changed.
            this.Update(metadata.Description, metadata.SupportedValues, metadata.IsReadOnly, metadata.IsInternal, metadata.IsLocked);
        }
    }
}
