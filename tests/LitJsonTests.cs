/*
 * Checks JsonMapper against the game's data types in both directions: enum members written and
 * read by alias, dictionaries keyed by enum aliases, and the sync response envelope. It also
 * checks that broken text or an unknown alias throws JsonException. The envelope test depends on
 * the static sync-path table in DataHttp, so it registers the "user" path first.
 */
using System.Collections.Generic;
using BRIDEREN;
using Valvador;
using Valvador.LitJson;
using Xunit;

namespace Tests
{
	public class LitJsonTests
	{
		/// <summary>
		/// The sync path that HttpApi's static constructor registers, registered once.
		/// </summary>
		private static void RegisterUserSyncPath()
		{
			if (DataHttp.GetDataType("user") == null)
			{
				DataHttp.AddSyncPath(typeof(CommonData), "user");
			}
		}

		[Fact]
		public void AliasEnumMemberRoundTrips()
		{
			var pitch = new Pitch { pitchType = PitchType.SLIDER, location = PitchLocation.S3, velocity = 145, hbp = true };

			string json = JsonMapper.ToJson(pitch);

			// The exact text fixes the key order and shows that unset members (e, wp) are still
			// written with defaults; the location goes out as a number, 3 for S3, while the pitch
			// type goes out as its alias.
			Assert.Equal("{\"p\":\"SL\",\"e\":0,\"l\":3,\"v\":145,\"hbp\":true,\"wp\":false}", json);
			Pitch back = JsonMapper.ToObject<Pitch>(json);
			Assert.Equal(PitchType.SLIDER, back.pitchType);
			Assert.Equal(PitchLocation.S3, back.location);
			Assert.Equal(145, back.velocity);
			Assert.True(back.hbp);
			// On read the full member name is accepted as well as the alias.
			Assert.Equal(PitchType.CURVEBALL, JsonMapper.ToObject<Pitch>("{\"p\":\"CURVEBALL\"}").pitchType);
		}

		[Fact]
		public void EnumKeyedDictionariesUseTheAliases()
		{
			var setting = JsonMapper.ToObject<SimulationGameSetting>("{\"otb\":{\"C\":{\"ctt\":5}},\"obo\":{\"P\":2,\"N\":1}}");

			Assert.Equal(5, setting.offensiveTacticBuff[OffensiveTactics.CONTACT].contact);
			Assert.Equal(2, setting.offensiveTacticBonus[OffensiveTactics.POWER]);
			// tacticPoint is absent from the input, so this value comes from the type itself, not
			// from the text.
			Assert.Equal(5, setting.tacticPoint);
			string json = JsonMapper.ToJson(setting);
			Assert.Contains("\"obo\":{\"P\":2,\"N\":1}", json);
			Assert.DoesNotContain("Total", json);
			// Round trip: the N key written above reads back into the NONE entry.
			Assert.Equal(1, JsonMapper.ToObject<SimulationGameSetting>(json).offensiveTacticBonus[OffensiveTactics.NONE]);
		}

		[Fact]
		public void SyncEnvelopeReadsResultAndSyncList()
		{
			RegisterUserSyncPath();

			var response = JsonMapper.ToObject<DataSyncResponse<Pitch>>("{\"rst\":{\"p\":\"CU\",\"v\":120},\"snc\":[" +
				"{\"pth\":\"user\",\"mtd\":0,\"val\":{\"uid\":7,\"aid\":\"a7\"}}," +
				"{\"pth\":\"/nowhere\",\"mtd\":2,\"val\":{\"x\":[1,2]}}]}");

			Assert.Equal(PitchType.CURVEBALL, response.result.pitchType);
			Assert.Equal(120, response.result.velocity);
			Assert.Equal(2, response.sync.Count);
			// Because "user" was registered, its value comes back as a typed object rather than a
			// dictionary.
			Assert.Equal("a7", Assert.IsType<User>(response.sync[0].value).authId);
			Assert.Equal(DataSyncMethods.EXPIRE, response.sync[1].method);
			// The path "/nowhere" is not registered, so its value stays a plain dictionary whose
			// array holds the numbers as a list of objects.
			var other = Assert.IsType<Dictionary<string, object>>(response.sync[1].value);
			Assert.Equal(new List<object> { 1, 2 }, other["x"]);
		}

		[Fact]
		public void MalformedTextThrows()
		{
			// The text stops right after "v":, so reading must throw rather than return a partial
			// object.
			Assert.Throws<JsonException>(() => JsonMapper.ToObject<Pitch>("{\"p\":\"SL\",\"v\":"));
		}

		[Fact]
		public void UnknownAliasThrows()
		{
			// "XX" matches no alias or member name, so reading throws instead of falling back to a
			// default.
			Assert.Throws<JsonException>(() => JsonMapper.ToObject<Pitch>("{\"p\":\"XX\"}"));
		}
	}
}
