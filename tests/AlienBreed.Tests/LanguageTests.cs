/*
 * Checks that the game's texts follow the environment's LANG, and that the configuration's
 * decimals parse the same under a culture whose decimal point is a comma. Both tests change
 * process-wide state and restore it in finally blocks. The assembly's CollectionBehavior turns off
 * parallel tests, so no other test runs while that state is changed.
 */
using System;
using System.Globalization;
using System.IO;
using AlienBreed;
using Xunit;

namespace AlienBreed.Tests
{
	public class LanguageTests
	{
		[Theory]
		[InlineData("fr_FR.UTF-8", "Abandonner")]
		[InlineData("it_IT.UTF-8", "Abbandona missione")]
		[InlineData("de_DE.UTF-8", "Mission beenden")]
		[InlineData("es_ES.UTF-8", "Abandonar misi\u00f3n")]
		public void bootsToTheMainMenuInTheSystemsLanguage(string lang, string quit_game)
		{
			// Set before toMainMenu's boot, so the boot sees it.
			Environment.SetEnvironmentVariable("LANG", lang);
			try
			{
				Play.toMainMenu();
				Assert.Equal(quit_game, TranslationMgr.get("quit_game"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("LANG", null);
			}
		}

		[Fact]
		public void theConfigsDecimalsReadTheSameWhereACommaIsTheDecimalPoint()
		{
			CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			comma.NumberFormat.NumberDecimalSeparator = ",";
			comma.NumberFormat.NumberGroupSeparator = ".";
			string cfg = "Application/xml/gamecfg.xml", shipped = File.ReadAllText(cfg);
			CultureInfo culture = CultureInfo.CurrentCulture;
			try
			{
				// A config holding one setting, 0.25; a culture-bound parse under the comma
				// culture would read "0.25" as 25, since "." is the group separator there.
				File.WriteAllText(cfg, "<game_configuration><config_group name=\"classic\"><configuration name=\"\"><setting name=\"hit_pause_time\" value=\"0.25\"/></configuration></config_group></game_configuration>");
				CultureInfo.CurrentCulture = comma;
				GameInfo.reloadConfiguration();
				Assert.Equal(0.25f, GameInfo.getConfig("classic", "", "").m_hit_pause_time);
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
				// Writing back the shipped file and reloading it leaves the real configuration for
				// later tests.
				File.WriteAllText(cfg, shipped);
				GameInfo.reloadConfiguration();
			}
		}
	}
}
