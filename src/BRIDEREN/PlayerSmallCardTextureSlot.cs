/*
 * Hosts a PlayerSmallCardTextureRenderer instance in a slot and forwards player data to it. Known
 * player types pass through unchanged; for any other object, the configured field names are read
 * by reflection to get a player id and/or an origin id, which become a Player, an UnknownPlayer or
 * a PlayerOrigin before being set on the renderer's DataHolder.
 */
using Valvador;
using UnityEngine;

namespace BRIDEREN
{
	[RequireComponent(typeof(DataHolder))]
	public class PlayerSmallCardTextureSlot : DataRenderer
	{
		[SerializeField]
		private GameObject playerSmallCardTexturePrefab;
		[SerializeField]
		private GameObject slot;

		[SerializeField]
		private string playerIdFieldName;
		[SerializeField]
		private string playerOriginIdFieldName;

		private PlayerSmallCardTextureRenderer textureRenderer;
		/// <summary>
		/// Instantiates the prefab under the slot on first access and reuses that instance
		/// afterwards.
		/// </summary>
		public PlayerSmallCardTextureRenderer TextureRenderer
		{
			get
			{
				if (textureRenderer == null)
				{
					textureRenderer = Valvador.UIUtils.Instantiate(playerSmallCardTexturePrefab, slot.transform, null).GetComponent<PlayerSmallCardTextureRenderer>();
				}
				return textureRenderer;
			}
		}

		private FieldAccessor playerIdAccessor;
		private FieldAccessor playerOriginIdAccessor;

		private object GetPlayerId(object value)
		{
			if (!string.IsNullOrEmpty(playerIdFieldName))
			{
				if (playerIdAccessor == null)
				{
					// The accessor is built from the type of the first value seen and then cached,
					// so later values are expected to be of that same type.
					playerIdAccessor = FieldAccessor.Create(value.GetType(), playerIdFieldName);
				}

				if (playerIdAccessor != null)
				{
					return playerIdAccessor.GetValue(value);
				}
			}

			return null;
		}

		private object GetPlayerOriginId(object value)
		{
			if (!string.IsNullOrEmpty(playerOriginIdFieldName))
			{
				if (playerOriginIdAccessor == null)
				{
					playerOriginIdAccessor = FieldAccessor.Create(value.GetType(), playerOriginIdFieldName);
				}

				if (playerOriginIdAccessor != null)
				{
					return playerOriginIdAccessor.GetValue(value);
				}
			}

			return null;
		}

		internal override void OnDataChange(object value)
		{
			if (value != null)
			{
				object obj = null;
				if (value is LineupPlayer || value is Player || value is PlayerOrigin || value is IngamePlayer || value is UnknownPlayer)
				{
					obj = value;
				}
				else
				{
					object playerId = GetPlayerId(value);
					object playerOriginId = GetPlayerOriginId(value);

					// A player id alone may hold a Player or a long that is looked up; both ids
					// together build an UnknownPlayer; an origin id alone is looked up. The ids
					// must be boxed longs for these casts.
					if (playerId != null && playerOriginId == null)
					{
						if (playerId is Player) obj = playerId as Player;
						else if (playerId is long) obj = CommonData.FindPlayer((long)playerId);
					}
					else if (playerId != null && playerOriginId != null)
					{
						obj = new UnknownPlayer((long)playerId, (long)playerOriginId);
					}
					else if (playerOriginId != null)
					{
						obj = CommonData.FindPlayerOrigin((long)playerOriginId);
					}
				}

				TextureRenderer.GetComponent<DataHolder>().Data = obj;
			}
			else
			{
				TextureRenderer.GetComponent<DataHolder>().Data = null;
			}
		}
	}
}
