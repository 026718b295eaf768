/*
 * Checks the options screen and the game's localization and option managers, partly by driving the
 * menus through HostRun and partly by calling static members and the option manager's instance
 * through reflection on the game's types. Values the sound engine received are read back with
 * Rtpc. The first test runs the game twice on one save path so that choices made in the first run
 * are checked after a restart, and tests that call the managers directly first let the game run
 * for 10 seconds.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Xunit;
using static Game.Tests.Commands;

namespace Game.Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Opens the options through the Extras menu, so it must start from the main menu.
        /// </summary>
        private static readonly string[] MENU_TO_OPTIONS = { "click MainMenuWindow Extras", "wait 1", "click MainMenuWindow Options", "wait 3" };

        [Fact]
        public void LanguageAndVolumesChosenInTheOptionsAreKeptAcrossRuns()
        {
            // Both runs below share this save path, which is what lets the second run see the
            // first run's choices.
            string savePath = NewSave();

            using (HostRun run = new HostRun(savePath))
            {
                string options = run.Do(Steps(TO_MAIN_MENU, MENU_TO_OPTIONS));
                Assert.Contains("window opened: OptionsWindow", options);
                string defaults = run.Do("look");
                Assert.Contains("text: SFX volume", defaults);
                Assert.Contains("text: 100%", defaults);
                // The sound engine starts at 1 for SFX, matching the 100% on screen.
                Assert.Equal(1f, Rtpc(run, "SFXVolume"));

                // One push right on the first row moves the language from English to French, and
                // every shown label must switch with no English left.
                string french = run.Do("axis 0 AxisX 1", "axis 0 AxisX 0", "look");
                Assert.Contains("text: Langue", french);
                Assert.Contains("text: Volume des effets", french);
                Assert.Contains("text: Retour", french);
                Assert.DoesNotContain("text: SFX volume", french);

                // Down moves to the SFX row, and two pushes left take it from 100% to 90%, 5
                // points each; the sound engine must hold 0.9 to three decimals.
                string volume = run.Do("axis 0 AxisY -1", "axis 0 AxisY 0", "wait 0.3",
                    "axis 0 AxisX -1", "axis 0 AxisX 0", "axis 0 AxisX -1", "axis 0 AxisX 0", "look");
                Assert.Contains("text: 90%", volume);
                Assert.Equal(0.9f, Rtpc(run, "SFXVolume").Value, 3);

                // Cancel closes the options, and the main menu must now be drawn in French.
                string menu = run.Do("press 0 Cancel", "release 0 Cancel", "wait 3", "look");
                Assert.Contains("window closed: OptionsWindow", menu);
                Assert.Contains("window MainMenuWindow", menu);
                Assert.Contains("text: PARTIE LOCALE", menu);
                Assert.DoesNotContain("text: LOCAL GAME", menu);
            }

            // A new HostRun on the same save path is a fresh start that must come up in French
            // with SFX at 0.9, while music, never changed, stays at 1.
            using (HostRun run = new HostRun(savePath))
            {
                Assert.Contains("text: Appuyez sur un bouton pour jouer", run.Do("wait 10", "look"));
                Assert.Equal(0.9f, Rtpc(run, "SFXVolume").Value, 3);
                Assert.Equal(1f, Rtpc(run, "MusicVolume"));

                string options = run.Do(Steps(TO_MAIN_MENU.Skip(1), MENU_TO_OPTIONS, new[] { "look" }));
                Assert.Contains("text: Volume des effets", options);
                Assert.Contains("text: 90%", options);
                // This run's transcript must have no exception or error, so loading the saved
                // options logs nothing wrong.
                Assert.DoesNotContain("[Exception]", run.Transcript);
                Assert.DoesNotContain("[Error]", run.Transcript);
            }
        }

        [Fact]
        public void ChangingTheLanguageRaisesOnLanguageChangedAndWrapsAtTheEnds()
        {
            using (HostRun run = new HostRun())
            {
                run.Do("wait 10");
                Type localization = run.GameType("LocalizationManager");
                // m_OnLanguageChanged is a static delegate field; Delegate.Combine appends a
                // counter to the handlers already there, so raised counts every time it fires.
                FieldInfo changed = localization.GetField("m_OnLanguageChanged");
                int raised = 0;
                changed.SetValue(null, Delegate.Combine((Delegate)changed.GetValue(null), (Action)(() => raised++)));

                // Names turns the language values into their names, so exactly these two languages
                // in this order are expected.
                Assert.Equal(new[] { "English", "French" }, Names((IList)localization.GetProperty("AvailableLanguages").GetValue(null)));
                Assert.Equal("English", localization.GetProperty("CurrentLanguage").GetValue(null).ToString());

                // Back from the first wraps to the last.
                localization.GetMethod("SelectNextLanguage").Invoke(null, new object[] { false });
                // Going back from English lands on French, the last of the two, and the event
                // fires once.
                Assert.Equal("French", localization.GetProperty("CurrentLanguage").GetValue(null).ToString());
                Assert.Equal(1, raised);

                // The same language again is no change.
                MethodInfo setLanguage = localization.GetMethod("SetLanguage");
                // SetLanguage takes an enum, so the name is parsed into the parameter's own type
                // found by reflection; choosing the current language must leave the count at 1.
                setLanguage.Invoke(null, new object[] { Enum.Parse(setLanguage.GetParameters()[0].ParameterType, "French") });
                Assert.Equal(1, raised);

                // On from the last wraps to the first.
                localization.GetMethod("SelectNextLanguage").Invoke(null, new object[] { true });
                Assert.Equal("English", localization.GetProperty("CurrentLanguage").GetValue(null).ToString());
                // Forward from French wraps to English, and the count reaches 2, one per real
                // change.
                Assert.Equal(2, raised);
            }
        }

        [Fact]
        public void GetStringFillsItsFormatsAndAnswersNAForAMissingKey()
        {
            using (HostRun run = new HostRun())
            {
                run.Do("wait 10");
                Type localization = run.GameType("LocalizationManager");
                // GetString is picked by its exact parameters, a key and a string array, so no
                // other overload is matched.
                MethodInfo getString = localization.GetMethod("GetString", new[] { typeof(string), typeof(string[]) });
                MethodInfo setLanguage = localization.GetMethod("SetLanguage");
                // French is set first, so the expected strings below are the French texts.
                setLanguage.Invoke(null, new object[] { Enum.Parse(setLanguage.GetParameters()[0].ParameterType, "French") });

                Assert.Equal("Région : Europe", getString.Invoke(null, new object[] { "Online_Region_Title", new[] { "Europe" } }));
                Assert.Equal("+250 pièces Aeolis", getString.Invoke(null, new object[] { "Text_GainedAeolisCoins", new[] { "250" } }));
                // With no arguments given, the {0} placeholder stays in the text as it is.
                Assert.Equal("{0} minutes", getString.Invoke(null, new object[] { "UI_IntroTimeLimit", new string[0] }));

                // A missing key answers N/A and logs an error that names the key, which the
                // transcript must contain.
                Assert.Equal("N/A", getString.Invoke(null, new object[] { "Setting_NoSuchKey", new string[0] }));
                Assert.Contains("[Error] Get String, Key not found => Setting_NoSuchKey", run.Transcript);
            }
        }

        [Fact]
        public void OptionValuesWrapOrStopAtTheirEnds()
        {
            using (HostRun run = new HostRun())
            {
                run.Do("wait 10");
                Type managerType = run.GameType("GeneralOptionsManager");
                // FlattenHierarchy lets a static Instance property declared on a base type be
                // found as well.
                object manager = managerType.GetProperty("Instance", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy).GetValue(null);
                Func<string, object> get = name => managerType.GetProperty(name).GetValue(manager);
                Action<string, object[]> call = (name, args) => managerType.GetMethod(name).Invoke(manager, args);

                // The region list wraps both ways.
                Assert.Equal("Use best connection", get("CurrentDisplayedRegion"));
                // false steps back, so from the first region it wraps to the last; true steps
                // forward and wraps back to the first, with the second argument false in both
                // calls.
                call("UpdateRegion", new object[] { false, false });
                Assert.Equal("USA West", get("CurrentDisplayedRegion"));
                call("UpdateRegion", new object[] { true, false });
                Assert.Equal("Use best connection", get("CurrentDisplayedRegion"));

                // Volumes stop at silence and full, and the sound engine gets the kept value.
                managerType.GetProperty("SFXVolume").SetValue(manager, 1.05f);
                Assert.Equal(1f, get("SFXVolume"));
                managerType.GetProperty("MusicVolume").SetValue(manager, -0.05f);
                Assert.Equal(0f, get("MusicVolume"));
                Assert.Equal(0f, Rtpc(run, "MusicVolume"));

                // Quality and resolution stop at their last value.
                Assert.Equal("HIGH", get("QualityPresetText"));
                // Quality starts at HIGH and a step up keeps HIGH; a step down gives MEDIUM, and
                // QualitySettings must report level 3.
                call("UpdateQuality", new object[] { true, false });
                Assert.Equal("HIGH", get("QualityPresetText"));
                call("UpdateQuality", new object[] { false, false });
                Assert.Equal("MEDIUM", get("QualityPresetText"));
                Assert.Equal(3, run.GameType("UnityEngine.QualitySettings").GetMethod("GetQualityLevel").Invoke(null, null));
                // Five steps up reach 2560x1440 and stay there, and Screen.width must be 2560; one
                // step back gives 1920x1080.
                for (int i = 0; i < 5; i++)
                    call("UpdateResolution", new object[] { true });
                Assert.Equal("2560x1440", get("ResolutionText"));
                Assert.Equal(2560, run.GameType("UnityEngine.Screen").GetProperty("width").GetValue(null));
                call("UpdateResolution", new object[] { false });
                Assert.Equal("1920x1080", get("ResolutionText"));
            }
        }

        // The value the sound engine holds for that RTPC.
        private static float? Rtpc(HostRun i_Run, string i_Name)
        {
            // GetRTPC is static, so it is invoked with a null target; the result is cast to
            // float?, and tests compare it directly or through Value.
            return (float?)i_Run.GameType("AkStandIn").GetMethod("GetRTPC").Invoke(null, new object[] { i_Name });
        }

        /// <summary>
        /// Each element is turned into text with ToString in list order, so enum values become
        /// their names for comparison.
        /// </summary>
        private static string[] Names(IList i_Values)
        {
            string[] names = new string[i_Values.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = i_Values[i].ToString();
            return names;
        }
    }
}
