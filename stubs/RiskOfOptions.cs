// Stand-in for Risk Of Options: keeps the mod's options, description and icon for its settings menu.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;
using UnityEngine;

namespace RiskOfOptions
{
    public static class ModSettingsManager
    {
        public static readonly List<BaseOption> Options = new List<BaseOption>();
        public static string Description { get; private set; }
        public static Sprite Icon { get; private set; }

        /// <summary>
        /// Options are only stored in one list shared by all mods; unlike Risk Of Options, no menu
        /// is built from them.
        /// </summary>
        public static void AddOption(BaseOption option) => Options.Add(option);
        public static void SetModDescription(string description) => Description = description;
        public static void SetModIcon(Sprite icon) => Icon = icon;
    }
}

namespace RiskOfOptions.OptionConfigs
{
    public class BaseOptionConfig
    {
        public Func<bool> checkIfDisabled;
    }

    public class ChoiceConfig : BaseOptionConfig
    {
    }

    public class CheckBoxConfig : BaseOptionConfig
    {
    }
}

namespace RiskOfOptions.Options
{
    public abstract class BaseOption
    {
        public readonly ConfigEntryBase Entry;
        public readonly BaseOptionConfig Config;

        protected BaseOption(ConfigEntryBase entry, BaseOptionConfig config)
        {
            Entry = entry;
            Config = config;
        }
    }

    public class ChoiceOption : BaseOption
    {
        public ChoiceOption(ConfigEntryBase entry, ChoiceConfig config) : base(entry, config)
        {
        }
    }

    public class CheckBoxOption : BaseOption
    {
        public CheckBoxOption(ConfigEntry<bool> entry, CheckBoxConfig config = null) : base(entry, config ?? new CheckBoxConfig())
        {
        }
    }
}
