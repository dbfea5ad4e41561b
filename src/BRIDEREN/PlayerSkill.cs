using System;
using System.Collections.Generic;
using Valvador.LitJson;

namespace BRIDEREN {

	/// <summary>
	/// A skill equipped in one of a player's skill slots, with the blocks placed on its 4x4 grid.
	/// </summary>
	[Serializable]
	public class PlayerSkill {

		public const int GridSize = 4;

		[JsonProperty("id")]
		public long id;

		[JsonProperty("cod")]
		public int code;

		[JsonProperty("lvl")]
		public int level;

		[JsonProperty("slt")]
		public int slot;

		[JsonProperty("bls")]
		public List<PlayerSkillBlockSlot> blocks;

		/// <summary>
		/// The top level is the highest level of the skill's PlayerSkillProperty.
		/// </summary>
		public bool IsMaxLevel {
			get {
				var prop = CommonData.gameData.GetPlayerSkillProperty(this.code);
				if (prop == null || prop.abilitys == null || prop.abilitys.Count == 0) {
					return false;
				}
				int maxLevel = 0;
				foreach (var ability in prop.abilitys) {
					maxLevel = Math.Max(maxLevel, ability.level);
				}
				return this.level >= maxLevel;
			}
		}

		/// <summary>
		/// Every cell of the grid is covered and no two blocks overlap.
		/// </summary>
		public bool IsFullEquip {
			get { return this.IsBlockBatchSave() && CountCoveredCells() == GridSize * GridSize; }
		}

		/// <summary>
		/// The share of the grid's cells that the blocks cover, 0 to 100.
		/// </summary>
		public int CalculateSkillLevelGauge() {
			return CountCoveredCells() * 100 / (GridSize * GridSize);
		}

		/// <summary>
		/// The layout can be saved when every block has a place and none overlaps another.
		/// </summary>
		public bool IsBlockBatchSave() {
			if (this.blocks == null) {
				return true;
			}
			foreach (var block in this.blocks) {
				if (block.site == null || IsBlockSlotDuplication(block)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True when a cell of the slot is taken by another block of this skill.
		/// </summary>
		public bool IsBlockSlotDuplication(PlayerSkillBlockSlot slot) {
			if (this.blocks == null || slot.site == null) {
				return false;
			}
			foreach (var block in this.blocks) {
				if (block == slot || block.site == null) {
					continue;
				}
				foreach (var site in slot.site) {
					if (block.site.Exists(p => p.BlockRenderIndex == site.BlockRenderIndex)) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Marks each block that overlaps another one.
		/// </summary>
		public void CheckDuplicationBlocks() {
			if (this.blocks == null) {
				return;
			}
			foreach (var block in this.blocks) {
				block.IsDuplication = IsBlockSlotDuplication(block);
			}
		}

		/// <summary>
		/// Selects the block that covers the grid cell, the last placed one when several do, and
		/// returns it; null when the cell is empty.
		/// </summary>
		public PlayerSkillBlockSlot GetSelectedSkillBlockSlot(int blockRenderIndex) {
			PlayerSkillBlockSlot selected = null;
			if (this.blocks != null) {
				for (int i = this.blocks.Count - 1; i >= 0 && selected == null; i--) {
					var block = this.blocks[i];
					if (block.site != null && block.site.Exists(p => p.BlockRenderIndex == blockRenderIndex)) {
						selected = block;
					}
				}
				foreach (var block in this.blocks) {
					block.Selected = (block == selected);
				}
			}
			return selected;
		}

		/// <summary>
		/// Ends an edit: the blocks lose their selection and overlap marks.
		/// </summary>
		public void Save() {
			if (this.blocks == null) {
				return;
			}
			foreach (var block in this.blocks) {
				block.Selected = false;
				block.IsDuplication = false;
			}
		}

		private int CountCoveredCells() {
			var cells = new HashSet<int>();
			if (this.blocks != null) {
				foreach (var block in this.blocks) {
					if (block.site != null) {
						block.site.ForEach(p => cells.Add(p.BlockRenderIndex));
					}
				}
			}
			return cells.Count;
		}
	}
}
