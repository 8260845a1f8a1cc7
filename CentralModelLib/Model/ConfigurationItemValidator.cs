/*
 * Checks configuration values against per-item limits and reports a localized reason when a check
 * fails. The caller sets the limit properties (bounds, lengths, Required, pattern) and then calls
 * IsValid with the value and its SettingsType. IsValid picks the checks for that type, returns
 * false at the first one that fails and puts the matching resource text in message.
 * ValidateIpv4Address is a separate static check that also accepts an optional sip: prefix and a
 * port, while the Ipv4Type case of IsValid accepts only a bare address.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SharedStrings;
using AppLib.Cfg;

namespace CentralModelLib.Model
{
    public class ConfigurationItemValidator
    {
        /// <summary>
        /// Inclusive bounds for the integer types; null means no bound. Each is cast to long when
        /// compared.
        /// </summary>
        public object MinVal { get; set; }
        public object MaxVal { get; set; }
        /// <summary>
        /// Inclusive length limits for the string and password types, counted in characters with a
        /// null value taken as length 0; null means no limit.
        /// </summary>
        public long? MinLength { get; set; }
        public long? MaxLength { get; set; }
        /// <summary>
        /// When true, null or whitespace-only text, a null date or an interval missing either end
        /// fails with the ValueRequired message.
        /// </summary>
        public bool Required { get; set; }
        /// <summary>
        /// Applied with Regex.Match, which succeeds on a match anywhere in the value, so only a
        /// pattern with its own anchors constrains the whole text.
        /// </summary>
        public string RegExpr { get; internal set; }
        /// <summary>
        /// Suffix of the resource key whose text is appended to the wrong-format message when
        /// RegExpr does not match.
        /// </summary>
        public string RegExprHelpKey { get; internal set; }

        public const string ipv4Regex = @"^(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)$";
        /// <summary>
        /// Only the full eight-group form matches, each group one to four hex digits; a shortened
        /// address written with :: does not.
        /// </summary>
        const string ipv6Regex = @"^([A-Fa-f0-9]{1,4}:){7}[A-Fa-f0-9]{1,4}$";
        /// <summary>
        /// Unanchored ipv4Regex; it does not match a port.
        /// </summary>
        public const string ipv4PortRegex = @"\b(?:(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\.){3}(?:25[0-5]|2[0-4][0-9]|[01]?[0-9][0-9]?)\b";
        /// <summary>
        /// Prefix stripped by ValidateIpv4Address before the address is split from its port.
        /// </summary>
        public const string sipPrefix = "sip:";
        public const string ipMarker = "pp";
        const string timeRegex = @"([01]?[0-9]|2[0-3]):[0-5][0-9]:[0-5][0-9]";
        const string dateRegex = @"^(0[1-9]|[12][0-9]|3[01])[/.](0[1-9]|1[012])[/.](19|20)\d\d$";
        const string dateTimeRegex = @"^(0[1-9]|[12][0-9]|3[01])[/.](0[1-9]|1[012])[/.](19|20)\d\d[\s{1}]([01]?[0-9]|2[0-3]):[0-5][0-9]:[0-5][0-9]$";
        public static bool ValidateIpv4Address(string str)
        {
            string addr = str;
            string port = null;
            int iPort = 0;
            if (str.StartsWith(ConfigurationItemValidator.sipPrefix))
            {
                addr = str = str.Substring(ConfigurationItemValidator.sipPrefix.Length);
            }
            if (str.Contains(':'))
            {
                // Everything before the first colon is the address and everything after it is the
                // port, so with more than one colon the port text keeps the extra colons.
                addr = str.Split(':')[0];
                port = str.Substring(str.IndexOf(':') + 1);
                // A port that does not parse (such as "80:90") leaves iPort at 0, which the range
                // check below rejects.
                Int32.TryParse(port, out iPort);
            }
            Match m = Regex.Match(addr, ipv4Regex);
            if (!m.Success)
            {
                return false;
            }
            // No colon means there is no port to check, so a matching address is enough.
            if (port == null)
            {
                return true;
            }
            else
            {
                return (iPort <= 65535 && iPort >= 1);
            }
        }


        /// <summary>
        /// Returns true when value passes every check for type; on failure it returns false with
        /// message set to a localized reason, and on success message stays null. For each type the
        /// checks run in a fixed order (Required, then length or range, then pattern), and the
        /// first failure decides the message. item is read only for PasswordType.
        /// </summary>
        public bool IsValid(object value, SettingsType type, out string message, ConfigurationItem item)
        {
            message = null;

            switch (type)
            {
                case SettingsType.IntegerType:
                case SettingsType.LongIntegerType:
                    // A null number is rejected with message left null.
                    if (value == null)
                    {
                        return false;
                    }
                    // Parses the text form, so a string such as "42" is accepted as well as a
                    // number; non-numeric text is a wrong format.
                    long v;
                    if (!long.TryParse(value.ToString(), out v))
                    {
                        message = Resources.WrongFormat;
                        return false;
                    }
                    // Bounds are inclusive: with MinVal 1 and MaxVal 10, both 1 and 10 pass, while
                    // 11 gives the TooBig message with 10 filled in.
                    if (((MinVal != null) && (v < (long)MinVal)))
                    {
                        message = String.Format(Resources.TooSmall, MinVal);
                        return false;
                    }
                    if ((MaxVal != null) && (v > (long)MaxVal))
                    {
                        message = String.Format(Resources.TooBig, MaxVal);
                        return false;
                    }
                    return true;
                case SettingsType.StringType:
                case SettingsType.MaskedStringType:
                case SettingsType.TelephoneNrType:
                    // A Required check cannot pass a null string; when not Required, a null value
                    // counts as empty for the length checks.
                    string s = (string)value;
                    // Whitespace-only text fails Required, but the length checks below count the
                    // whitespace characters.
                    if (this.Required && String.IsNullOrWhiteSpace(s))
                    {
                        message = Resources.ValueRequired;
                        return false;
                    }
                    if (MinLength != null && (s ?? "").Length < MinLength)
                    {
                        message = String.Format(Resources.TooShort, MinLength);
                        return false;
                    }
                    if (MaxLength != null && (s ?? "").Length > MaxLength)
                    {
                        message = String.Format(Resources.TooLong, MaxLength);
                        return false;
                    }

                    // A null string skips the pattern, while an empty string is still matched
                    // against it.
                    if (RegExpr != null && s != null)
                    {
                        Match m = Regex.Match(s, RegExpr);
                        if (!m.Success)
                        {
                            if (RegExprHelpKey == null)
                            {
                                message = Resources.WrongFormat;
                            }
                            else
                            {
                                // The pattern description is looked up by a key built from
                                // RegExprHelpKey and appended after a space.
                                message = Resources.WrongFormat + " " + Resources.ResourceManager.GetString("ConfigurationEditor_PatternDesc_" + RegExprHelpKey);
                            }
                            return false;
                        }
                    }
                    return true;
                case SettingsType.PasswordType:
                    // When item.Dirty is false, the value is accepted with no checks at all.
                    if (!item.Dirty)
                    {
                        return true;
                    }
                    string ps = (string)value;
                    if (this.Required && String.IsNullOrWhiteSpace(ps))
                    {
                        message = Resources.ValueRequired;
                        return false;
                    }
                    // With MinLength 0, an empty or null password returns here, before the pattern
                    // check, so it is accepted even when RegExpr would not match an empty string.
                    if(MinLength != null && MinLength == 0 && string.IsNullOrEmpty(ps))
                    {
                        return true;
                    }
                    if (MinLength != null && (ps ?? "").Length < MinLength)
                    {
                        message = String.Format(Resources.TooShort, MinLength);
                        return false;
                    }
                    if (MaxLength != null && (ps ?? "").Length > MaxLength)
                    {
                        message = String.Format(Resources.TooLong, MaxLength);
                        return false;
                    }

                    if (RegExpr != null && ps != null)
                    {
                        Match m = Regex.Match(ps, RegExpr);
                        if (!m.Success)
                        {
                            if (RegExprHelpKey == null)
                            {
                                message = Resources.WrongFormat;
                            }
                            else
                            {
                                message = Resources.WrongFormat + " " + Resources.ResourceManager.GetString("ConfigurationEditor_PatternDesc_" + RegExprHelpKey);
                            }
                            return false;
                        }
                    }
                    return true;
                // The date and time types only check presence; a value that is not a DateTime
                // counts as missing.
                case SettingsType.DateType:
                    {
                        DateTime? d = value as DateTime?;
                        if (this.Required && d == null)
                        {
                            message = Resources.ValueRequired;
                            return false;
                        }
                        return true;
                    }
                case SettingsType.TimeType:
                    {
                        DateTime? dtime = value as DateTime?;
                        if (this.Required && dtime == null)
                        {
                            message = Resources.ValueRequired;
                            return false;
                        }
                        return true;
                    }
                case SettingsType.DateTimeType:
                    {
                        DateTime? dtime = value as DateTime?;
                        if (this.Required && dtime == null)
                        {
                            message = Resources.ValueRequired;
                            return false;
                        }
                        return true;
                    }
                case SettingsType.TimeIntervalType:
                    {
                        // Any value other than a DateTimeInterval makes dti null, which counts as
                        // no value.
                        DateTimeInterval dti = value as DateTimeInterval;
                        if (this.Required && (dti == null || dti.StartValue == null || dti.EndValue == null))
                        {
                            message = Resources.ValueRequired;
                            return false;
                        }
                        // The start must not be later than the end; equal ticks pass.
                        if (dti != null && dti.StartValue != null && dti.EndValue != null &&
                               dti.StartValue.Value.Ticks > dti.EndValue.Value.Ticks)
                        {
                            message = Resources.StartEndValueMismatch;
                            return false;
                        }

                        return true;
                    }
                case SettingsType.Ipv4Type:
                    {
                        string addr = (string)value;
                        if (this.Required && String.IsNullOrWhiteSpace(addr))
                        {
                            message = Resources.ValueRequired;
                            return false;
                        }
                        // A null value is left unchecked when not Required, as for strings.
                        if (addr == null)
                        {
                            return true;
                        }

                        // Only a bare address passes here; unlike ValidateIpv4Address, a sip:
                        // prefix or a :port makes the match fail.
                        Match m = Regex.Match(addr, ConfigurationItemValidator.ipv4Regex);
                        if (!m.Success)
                        {
                            message = Resources.WrongFormat;
                            return false;
                        }
                        return true;
                    }
                case SettingsType.Ipv6Type:
                    {
                        string addr = (string)value;
                        if (this.Required && String.IsNullOrWhiteSpace(addr))
                        {
                            message = Resources.ValueRequired;
                            return false;
                        }
                        if (addr == null)
                        {
                            return true;
                        }
                        Match m = Regex.Match(addr, ipv6Regex);
                        if (!m.Success)
                        {
                            message = Resources.WrongFormat;
                            return false;
                        }
                        return true;
                    }
                // Enum values are accepted without checks.
                case SettingsType.EnumType:
                    return true;
                // A type without a case fails with the UnknownType message.
                default:
                    message = Resources.UnknownType;
                    return false;
            }
        }
    }
}
