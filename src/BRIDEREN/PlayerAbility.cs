/*
 * Holds the ten batting and pitching stats of a player and does arithmetic on them. Add, Subtract,
 * MultiplyBy and DivideBy change this object in place and return it, so calls chain, and a caller
 * that needs the original must work on Copy() first. Sum builds a fresh object instead, and
 * BatterAbility and PitcherAbility return new objects holding one side each.
 */
using System;
using System.Collections.Generic;
using Valvador;
using Valvador.LitJson;
using UnityEngine;

namespace BRIDEREN {
	[Serializable]
	[JsonAutoDetect(Property = false)]
	public class PlayerAbility {

		[JsonProperty("ctt")]
		public int contact; // ミート

		[JsonProperty("eye")]
		public int eye; // 選球眼

		[JsonProperty("pwr")]
		public int power; // パワー

		[JsonProperty("rng")]
		public int running; // 足

		[JsonProperty("bfd")]
		public int batterFielding; // 野手守備

		[JsonProperty("mvn")]
		public int movement; // 変化球

		[JsonProperty("osd")]
		public int offspeed; // オフスピード(緩急)

		[JsonProperty("ctr")]
		public int control; // コントロール(制球)

		[JsonProperty("stm")]
		public int stamina; // スタミナ

		[JsonProperty("pfd")]
		public int pitcherFielding; // 投手守備

		/// <summary>
		/// Adds all ten stats, batting and pitching alike.
		/// </summary>
		public int Total {
			get {
				return this.contact
				+ this.power
				+ this.eye
				+ this.running
				+ this.batterFielding
				+ this.control
				+ this.movement
				+ this.offspeed
				+ this.pitcherFielding
				+ this.stamina;
			}
		}

		public int SumContactPower {
			get {
				return this.contact
				+ this.power;
			}
		}

		public int GetFielding(bool isBatter) {
			return isBatter ? batterFielding : pitcherFielding;
		}

		/// <summary>
		/// Adds the same amount to each listed stat through the PlayerAbilityType extension
		/// methods; a type listed twice is added twice.
		/// </summary>
		public PlayerAbility Add(List<PlayerAbilityType> types, int ability) {
			foreach (var type in types) {
				type.SetValue(this, type.GetValue(this) + ability);
			}

			return this;
		}

		public PlayerAbility BatterAbility {
			get {
				// A new object with the five batting stats; the pitching stats stay at 0.
				return new PlayerAbility {
					contact = contact,
					power = power,
					eye = eye,
					running = running,
					batterFielding = batterFielding
				};
			}
		}
		public PlayerAbility PitcherAbility {
			get {
				return new PlayerAbility {
					control = control,
					movement = movement,
					offspeed = offspeed,
					pitcherFielding = pitcherFielding,
					stamina = stamina
				};
			}
		}

		public PlayerAbility Add(PlayerAbility value) {
			// A null value leaves this unchanged, which lets Sum skip null parts.
			if (value != null) {
				this.contact += value.contact;
				this.power += value.power;
				this.eye += value.eye;
				this.running += value.running;
				this.batterFielding += value.batterFielding;
				this.control += value.control;
				this.movement += value.movement;
				this.offspeed += value.offspeed;
				this.pitcherFielding += value.pitcherFielding;
				this.stamina += value.stamina;
			}

			return this;
		}

		/// <summary>
		/// Null is ignored as in Add; stats can end up below zero.
		/// </summary>
		public PlayerAbility Subtract(PlayerAbility value) {
			if (value != null) {
				this.contact -= value.contact;
				this.power -= value.power;
				this.eye -= value.eye;
				this.running -= value.running;
				this.batterFielding -= value.batterFielding;
				this.control -= value.control;
				this.movement -= value.movement;
				this.offspeed -= value.offspeed;
				this.pitcherFielding -= value.pitcherFielding;
				this.stamina -= value.stamina;
			}

			return this;
		}

		public PlayerAbility MultiplyBy(int factor) {
			this.contact *= factor;
			this.power *= factor;
			this.eye *= factor;
			this.running *= factor;
			this.batterFielding *= factor;
			this.control *= factor;
			this.movement *= factor;
			this.offspeed *= factor;
			this.pitcherFielding *= factor;
			this.stamina *= factor;

			return this;
		}

		public PlayerAbility MultiplyBy(float factor) {
			// Floors each scaled stat, e.g. 0.9 * 55 = 49.5 becomes 49; the converter overload
			// allows other rounding.
			this.MultiplyBy(factor, Mathf.FloorToInt);

			return this;
		}

		public PlayerAbility MultiplyBy(float factor, System.Func<float, int> converter) {
			this.contact = converter(factor * this.contact);
			this.power = converter(factor * this.power);
			this.eye = converter(factor * this.eye);
			this.running = converter(factor * this.running);
			this.batterFielding = converter(factor * this.batterFielding);
			this.control = converter(factor * this.control);
			this.movement = converter(factor * this.movement);
			this.offspeed = converter(factor * this.offspeed);
			this.pitcherFielding = converter(factor * this.pitcherFielding);
			this.stamina = converter(factor * this.stamina);

			return this;
		}

		/// <summary>
		/// Integer division truncates toward zero, e.g. 7 / 2 = 3 and -7 / 2 = -3; a divisor of 0
		/// throws DivideByZeroException.
		/// </summary>
		public PlayerAbility DivideBy(int divisor) {
			this.contact /= divisor;
			this.power /= divisor;
			this.eye /= divisor;
			this.running /= divisor;
			this.batterFielding /= divisor;
			this.control /= divisor;
			this.movement /= divisor;
			this.offspeed /= divisor;
			this.pitcherFielding /= divisor;
			this.stamina /= divisor;

			return this;
		}

		public PlayerAbility Copy() {
			// All fields are ints, so the shallow clone is independent of the original.
			return (PlayerAbility)this.MemberwiseClone();
		}

		public static PlayerAbility Sum(List<PlayerAbility> values) {
			// Starts from all-zero stats, so an empty list gives zeros.
			var sumAbility = new PlayerAbility();
			for (var i = 0; i < values.Count; i++) {
				sumAbility.Add(values[i]);
			}
			return sumAbility;
		}

		public static PlayerAbility Sum(params PlayerAbility[] values) {
			var sumAbility = new PlayerAbility();
			for (var i = 0; i < values.Length; i++) {
				sumAbility.Add(values[i]);
			}
			return sumAbility;
		}

	}
}
