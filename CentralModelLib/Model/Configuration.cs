/*
 * Keeps a unit's configuration as a list of items, each with a current value, the value it started
 * from and an optional validator. Setting an item's Name looks up a localized caption and splits
 * it into the group, subgroup and column the item is shown under. The configuration is dirty when
 * any item's Value differs from its OldValue. Items compare equal by Value alone, and validation
 * runs through IDataErrorInfo, which asks the item's validator about Value.
 */
using pclibCS;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CentralModelLib.Model
{
    public class Configuration
    {
        public uint Crc { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Splits Version on dots, so "1.2.3" gives {"1","2","3"}; the parts stay strings, and a
        /// null or empty Version gives null.
        /// </summary>
        public string[] VersionInt
        {
            get
            {
                if (string.IsNullOrEmpty(Version)) return null;
                return Version.Split('.');
            }
        }
        public IList<ConfigurationItem> Options { get; set; }
        /// <summary>
        /// True when any item has changed; a new Configuration starts with an empty list, so it
        /// starts clean.
        /// </summary>
        public bool Dirty
        {
            get { return Options.Any(o => o.Dirty); }
        }
        public Configuration()
        {
            this.Options = new List<ConfigurationItem>();
        }
    }

    public class ConfigurationItem : IDataErrorInfo
    {
        public string Code { get; set; }
        private CentralUnitType _unitType;

        private string _name;
        public string Name 
        {
            get
            {
                return _name;
            }
            set
            {
                // Assigning the same name again skips the caption lookup, so Group, SubGroup and
                // ColumnName only change when the name does.
                if (_name != value)
                {
                    _name = value;
                    string caption = "ConfigurationEditor_" + _name.Replace('.', '_');

                    // Tries the key with the unit-specific suffix first, e.g. name "a.b" on a
                    // non-Main unit tries "ConfigurationEditor_a_b_liftIP", and falls back to the
                    // plain key only when that lookup returns null.
                    caption = SharedStrings.LocalizationResourceManager.Manager.GetString(caption + HintPrefix);
                    if (caption == null)
                    {
                        caption = SharedStrings.LocalizationResourceManager.Manager.GetString("ConfigurationEditor_" + _name.Replace('.', '_'));
                    }
                    // With no caption found at all, the raw name becomes the caption and so ends
                    // up as the column name.
                    if (string.IsNullOrEmpty(caption))
                    {
                        caption = _name;
                    }

                    // "A|B|C" gives Group A, SubGroup B and column C; "A|C" gives Group A and
                    // column C; a single part keeps the default group. Any other count also keeps
                    // the default group and takes the last part as the column.
                    var parts = caption.Split('|');
                    SubGroup = "";
                    Group = SharedStrings.Resources.ConfigurationEditor_otherParameters;
                    if (parts.Length > 0)
                    {
                        if (parts.Length == 3)
                        {
                            Group = parts[0];
                            SubGroup = parts[1];
                        }
                        if (parts.Length == 2)
                        {
                            Group = parts[0];
                        }
                        ColumnName = parts[parts.Length - 1];
                    }
                }
            }
        }
        public string Group { get; set; } = null;
        public string SubGroup { get; set; } = null;
        public string ColumnName { get; set; }

        public SettingsType Type { get; set; }
        public object Value { get; set; }
        public object OldValue { get; set; }
        public string Interpr { set; get; }
        public object DefaultValue { get; set; }
        public object Hash { get; set; }
        public bool IsVisible { get; set; }
        public bool IsDefaultValueVisible { get; set; }
        /// <summary>
        /// Suffix for the caption lookup: empty for the Main unit, "_liftIP" for every other unit
        /// type.
        /// </summary>
        private string HintPrefix
        {
            get
            {
                if (_unitType != CentralUnitType.Main) return "_liftIP";
                return "";
            }
        }


        public ConfigurationItem(CentralUnitType centralUnitType)
        {
            _unitType = centralUnitType;
            Interpr = "-";
            IsDefaultValueVisible = true;
        }

        /// <summary>
        /// object.Equals handles nulls and compares boxed values by content, so a Value set back to
        /// an equal OldValue counts as unchanged.
        /// </summary>
        public bool Dirty
        {
            get
            {
                return !object.Equals(OldValue, Value);
            }
        }


        /// <summary>
        /// Without a validator every value passes with a null message; otherwise the validator gets
        /// the value, this item's Type and the item itself.
        /// </summary>
        public bool IsValid(object value, out string message)
        {
            if (this.Validator == null)
            {
                message = null;
                return true;
            }
            return Validator.IsValid(value, Type, out message, this);
        }
        public ConfigurationItemValidator Validator { get; set; }

        /// <summary>
        /// Truancate value ugly hack 
        /// </summary>
        internal void truncateValue()
        {
            // The integer and string cases need a Validator. Integer cases unbox Value and the
            // limits as long; e.g. MaxVal 100 and Value 150 leave 100. String cases cut the text
            // to MaxLength characters; other types are left alone.
            switch (this.Type)
            {
                case SettingsType.IntegerType:
                case SettingsType.LongIntegerType:
                    if (this.Validator.MaxVal != null)
                        Value = System.Math.Min((long)Value, (long)this.Validator.MaxVal);
                    if (this.Validator.MinVal != null)
                        Value = System.Math.Max((long)Value, (long)this.Validator.MinVal);
                    break;
                case SettingsType.StringType:
                case SettingsType.MaskedStringType:
                case SettingsType.TelephoneNrType:
                    {
                        if (Value != null)
                        {
                            if (this.Validator.MaxLength.HasValue)
                            {
                                if ((this.Value as string).Length > this.Validator.MaxLength.Value)
                                {
                                    this.Value = (this.Value as string).Substring(0, (int)this.Validator.MaxLength.Value);
                                }
                            }
                        }
                        break;
                    }
                default:
                    break;
            }
        }
        /// <summary>
        /// Only Value is compared, so items with different names but equal values are equal;
        /// identical references or two null values count as equal before Equals is called.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            var ci = obj as ConfigurationItem;
            if (ci == null)
            {
                return false;
            }
            if (this.Value == ci.Value)
            {
                return true;
            }
            return this.Value != null && this.Value.Equals(ci.Value);
        }
        public override int GetHashCode()
        {
            if (this.Value != null)
            {
                return this.Value.GetHashCode();
            }
            // Items with a null Value are equal, so they share one hash code.
            return 0;
        }

        /// <summary>
        /// Error and the indexer report the validator message for Value; any other column name has
        /// no error.
        /// </summary>
        public string Error
        {
            get
            {
		return this["Value"];
            }
        }

        public string this[string columnName]
        {
            get
            {
                if (columnName == "Value")
                {
                    string message;
                    IsValid(this.Value, out message);
                    return message;
                }
                else return null;
            }
        }

        public List<IntegerTypeEnumItem> EnumValues;
    }

    public class IntegerTypeEnumItem
    {
        public string Caption { get; set; }
        public long Value { get; set; }
        public IntegerTypeEnumItem(string caption, long value)
        {
            // Looks up "ConfigurationEditor_ENUM_" plus the caption and keeps the raw caption when
            // no resource exists.
            var key = SharedStrings.Resources.ResourceManager.GetString("ConfigurationEditor_ENUM_" + caption);
            Caption = key ?? caption;
            Value = value;
        }
    }
}
