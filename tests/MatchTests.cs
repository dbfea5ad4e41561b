/*
 * Checks the match's ball physics and table parsing. Each test builds a fresh factory through
 * Physics() and asks it for batted, pitched and thrown paths, then samples them with
 * GetPositionAtTime at the times the paths or the throwing configuration report. Dispose runs
 * after every test and clears the static engine loop and user, so no test sees another's state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using BRIDEREN;
using BRIDEREN.Ingame;
using BRIDEREN.Simulation;
using UnityEngine;
using Valvador;
using Valvador.LitJson;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The match's ball physics with the shipped tables under Resources/TextAsset/Simulation.
	/// </summary>
	public class MatchTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance per test and calls this after each one, so the static
		/// EngineLoop and CommonData.user start empty every time.
		/// </summary>
		public void Dispose()
		{
			EngineLoop.Reset();
			CommonData.user = null;
		}

		static BallPathFactory Physics()
		{
			var factory = new BallPathFactory();
			var throwing = new IngameConfiguration().Throwing;
			// The factory receives the configuration's top throwing speed and its speed lookup as
			// a delegate, and it has to be loaded before any Hit, Pitch or Throw call.
			factory.Load(throwing.MaxThrowingSpeed, throwing.GetThrowingSpeed);
			return factory;
		}

		[Fact]
		public void HitClearsTheFenceOnlyAtEnoughSpeedAndAngle()
		{
			var factory = Physics();
			var contact = new Vector3(0f, 1f, 0f);

			// The second argument sets the direction, and 0 is centre field, as the comment below
			// shows. At 170 with 28 the ball clears and OverFenceTime must lie between 3 and 7.
			// Dropping the third argument to 130, or the fourth to 8, keeps it in the park.
			BattedBallPath homeRun = factory.Hit(contact, 0f, 170f, 28f);
			Assert.True(homeRun.IsHR);
			Assert.InRange(homeRun.OverFenceTime.Value, 3f, 7f);
			Assert.False(factory.Hit(contact, 0f, 130f, 28f).IsHR);
			Assert.False(factory.Hit(contact, 0f, 170f, 8f).IsHR);
			// Down the line the fence is nearer: the same fly that dies in centre clears it.
			Assert.True(factory.Hit(contact, 40f, 150f, 30f).IsHR);
			Assert.False(factory.Hit(contact, 0f, 150f, 30f).IsHR);
		}

		[Fact]
		public void PitchReachesThePlateAtItsLocation()
		{
			var factory = Physics();
			// That is 2 forms × 2 types × 2 locations × 2 hands, so 16 pitches. Each must reach
			// the plate between 0.35 and 0.7, land within 0.05 of the target's centre in x and y,
			// and be caught later than it crosses.
			foreach (var form in new[] { PitchForm.OVER, PitchForm.UNDER })
			{
				foreach (var type in new[] { PitchType.FASTBALL, PitchType.CURVEBALL })
				{
					foreach (var location in new[] { PitchLocation.S4, PitchLocation.B5 })
					{
						foreach (bool rightHanded in new[] { true, false })
						{
							Vector3 target = location.Center();
							PitchedBallPath pitch = factory.Pitch(form, type, string.Empty, rightHanded, target);
							Assert.InRange(pitch.BaseTime, 0.35f, 0.7f);
							Vector3 atPlate = pitch.GetPositionAtTime(pitch.BaseTime);
							Assert.InRange(atPlate.x, target.x - 0.05f, target.x + 0.05f);
							Assert.InRange(atPlate.y, target.y - 0.05f, target.y + 0.05f);
							Assert.True(pitch.CatchTime > pitch.BaseTime);
						}
					}
				}
			}
			// With the same form, hand and target, the curveball must take longer to the plate
			// than the fastball.
			Assert.True(factory.Pitch(PitchForm.OVER, PitchType.CURVEBALL, "", true, Vector3.zero).BaseTime >
				factory.Pitch(PitchForm.OVER, PitchType.FASTBALL, "", true, Vector3.zero).BaseTime);
		}

		[Fact]
		public void ThrowTakesLongerTheFartherItGoes()
		{
			var factory = Physics();
			var throwing = new IngameConfiguration().Throwing;
			// A deep fly that dies on the centre-field fence: the last throw goes home from there.
			BattedBallPath fly = factory.Hit(new Vector3(0f, 1f, 0f), 0f, 160f, 25f);
			Assert.False(fly.IsHR);
			// The fence distance is measured horizontally from the origin to where the fly meets
			// the fence, and it must fall between 120 and 123.
			float fence = MathUtils.DistanceXZ(fly.GetPositionAtTime(fly.FenceCollisionTime.Value), Vector3.zero);
			Assert.InRange(fence, 120f, 123f);
			float previous = 0f;
			// The distances rise and end at that fence, and previous starts at 0. So every
			// throwing time must be positive and strictly longer than the last.
			foreach (float distance in new[] { 5f, 20f, 38.1f, 60f, 90f, fence })
			{
				float time = throwing.GetThrowingTime(distance, factory.Throwing);
				Assert.True(time > previous, distance + " m");
				previous = time;

				// The throw leaves the hand and reaches the glove (the longest on the hop) at the table's time.
				ThrowingStyle style = throwing.Get(distance, 0f);
				var from = new Vector3(0f, style.ThrowPosition.y, 0f);
				var to = new Vector3(-distance, style.CatchHeight, 0f);
				// The style's Delay is taken off the table time. The path must therefore end
				// within 0.3 of the target, horizontally, after only the flight part.
				float flight = time - style.Delay;
				ThrowedBallPath path = factory.Throw(from, to, flight, style.GetParameters(distance, false, factory.Throwing));
				Vector3 end = path.GetPositionAtTime(flight);
				Assert.True(MathUtils.DistanceXZ(end, to) < 0.3f, distance + " m: " + end);
			}
			// At 8 with a second argument of -30 the style is an underhand toss, while at 1 no
			// style exists and Get returns null.
			Assert.Equal(FielderPlayer.ThrowingStyles.UnderToss, throwing.Get(8f, -30f).Style);
			Assert.Null(throwing.Get(1f, 0f));
		}

		[Fact]
		public void TableReaderSkipsCommentsAndReadsShortHands()
		{
			var reader = new TableReader();
			// The comment line and the blank line are skipped, and the row's cells are 7, 25%, =
			// and -. The reads trace as follows: NextInt gives 7 and NextFloat turns 25% into
			// 0.25. NextString reads "=" and gets the previous cell's text back. NextFloat(3f)
			// reads "-" and gets its default, 3.
			Assert.True(reader.OpenString("# comment\n\n  7\t25%\t=\t-\n"));
			Assert.Equal(7, reader.NextInt());
			Assert.Equal(0.25f, reader.NextFloat(), 5);
			Assert.Equal("25%", reader.NextString());
			Assert.Equal(3f, reader.NextFloat(3f));
			Assert.True(reader.IsEndOfLine);
			Assert.False(reader.NextRow());

			// the tables are written with a dot, also on a device whose culture writes a comma
			var culture = CultureInfo.CurrentCulture;
			// German culture writes decimals with a comma, so parsing must not depend on the
			// current culture.
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.True(reader.OpenString("2.5\t12.5%\n"));
				Assert.Equal(2.5f, reader.NextFloat());
				Assert.Equal(0.125, reader.NextDouble(), 5);
			}
			finally
			{
				// The thread culture is put back even if an assertion throws, so later tests parse
				// as before.
				CultureInfo.CurrentCulture = culture;
			}
		}
	}
}
