/*
 * Supplies display names, descriptions and value labels for settings in the current UI culture or
 * a given one. A static table lists each setting with its entries per culture, and it is flattened
 * once into a dictionary keyed by setting name and culture name. Lookup tries the exact culture
 * name first and then its two-letter language. This lets a region such as en-US fall back to the
 * en entry.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class SettingsLocalization : ISettingsLocalization
    {
        /// <summary>
        /// Culture names here are two-letter language codes, so they match the fallback lookup; the
        /// network type labels are keyed by each NetworkType member's name.
        /// </summary>
        private static readonly LocalizedSettingsProperty[] _ItemArray =
        {
            new LocalizedSettingsProperty(new SettingsName(".InitializationTimeout"), new[]
            {
            new LocalizedSettingsCulture
            (
                "en"
                , new LocalizedSettingsItem("Initialization Timeout"
                                            , "Amount of time allowed for a plugin to initialize until it is deemed non-functioning")
            ),
            new LocalizedSettingsCulture
            (
                "ru"
                , new LocalizedSettingsItem("Время ожидания инициализации"
                                            , "Время данное подключаемому модулю для инициализации до того как он принимается как нефункциональный")
            )
            }), new LocalizedSettingsProperty(new SettingsName(".IsExtended"), new[]
            {
            new LocalizedSettingsCulture
            (
                "en"
                , new LocalizedSettingsItem("Is Extended"
                                            , "Showing if a plugin has extended functionality")
            ),
            new LocalizedSettingsCulture
            (
                "ru"
                , new LocalizedSettingsItem("Расширенный"
                                            , "Показывает имеет ли подключаемый модуль расширенную функциональность")
            )
            }), new LocalizedSettingsProperty(new SettingsName("ITest.AllowedNetworkType"), new[]
            {
            new LocalizedSettingsCulture
            (
                "en"
                , new LocalizedSettingsItem
                (
                    "Allowed Network Type",
                    "Network types which are allowed for proceeding with updates download and install",
                    new Dictionary<string, string>() { { NetworkType.Undefined.ToString(), "Undefined" }, { NetworkType.Cellular.ToString(), "Cellular" }, { NetworkType.Wifi.ToString(), "Wifi" }, { NetworkType.Ethernet.ToString(), "Ethernet" } }
                )
            ),
            new LocalizedSettingsCulture
            (
                "ru"
                , new LocalizedSettingsItem
                (
                    "Разрешенный тип сети",
                    "Типы сети разрешенные для выкачивания и установки обновлений",
                    new Dictionary<string, string>() { { NetworkType.Undefined.ToString(), "Неопределенный" }, { NetworkType.Cellular.ToString(), "Сотовый" }, { NetworkType.Wifi.ToString(), "Беспроводной" }, { NetworkType.Ethernet.ToString(), "Локальный" } } )
            )
            }),
        };

        /// <summary>
        /// ToDictionary throws at type load if one setting lists the same culture twice.
        /// </summary>
        private static readonly Dictionary<LocalizationKey, LocalizedSettingsItem> _LocalizationMap =
            _ItemArray.SelectMany(item => item.CultureArray, (property, culture) => new KeyValuePair<LocalizationKey, LocalizedSettingsItem>
            (
                new LocalizationKey(property.Name, culture.Name),
                culture.Item
            )).ToDictionary(item => item.Key, item => item.Value);

        /// <summary>
        /// Fixed for the object's lifetime; both constructors set it and nothing changes it later.
        /// </summary>
        private readonly CultureInfo _CultureInfo;

        public SettingsLocalization()
        {
            // Captured once, so a later change of CurrentUICulture does not affect this instance.
            _CultureInfo = CultureInfo.CurrentUICulture;
        }

        public SettingsLocalization(CultureInfo cultureInfo)
        {
            // A null culture is accepted here and fails only when Get reads its name.
            _CultureInfo = cultureInfo;
        }

        public LocalizedSettingsItem Get(SettingsName name)
        {
            // For example, with ru-RU the key (name, "ru-RU") is absent, so the second lookup with
            // "ru" finds the entry.
            if (!_LocalizationMap.TryGetValue(new LocalizationKey(name, _CultureInfo.Name), out var item))
            {
                if (!_LocalizationMap.TryGetValue(new LocalizationKey(name, _CultureInfo.TwoLetterISOLanguageName), out item))
                {
                    // Returns null both for unknown names and for cultures with no entry, such as
                    // fr or the invariant culture.
                    return null;
                }
            }

            return item;
        }
    }
}
