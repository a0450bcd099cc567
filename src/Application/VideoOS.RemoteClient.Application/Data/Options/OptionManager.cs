using System;
using System.Configuration;
using VideoOS.RemoteClient.Common.Definition;
using VideoOS.RemoteClient.SharedComponent.Options;

namespace VideoOS.RemoteClient.Application.Data.Options
{
    /// <summary>
    /// The options of the program's settings (appSettings, keyed by the option's id).
    /// </summary>
    public class OptionManager
    {
        /// <summary>
        /// The option's value; <see cref="OptionAvailable.True" /> when the setting is unset.
        /// </summary>
        public EnumOption GetOption(OptionId optionId)
        {
            string value = ConfigurationManager.AppSettings[optionId.ToString()] ?? nameof(OptionAvailable.True);
            return new EnumOption { Value = (OptionAvailable)Enum.Parse(typeof(OptionAvailable), value) };
        }
    }

    public class EnumOption
    {
        public Enum Value { get; set; }
    }
}
