/*
 * Plain data classes for a bingo event, mapped to short JSON keys by JsonProperty. UserBingo is
 * the player's saved board and point state, and UserBingoEventLineReward is one line's reward.
 * BingoResult is the outcome of a single draw: the drawn number, the rewards earned, updated
 * counters and a nested UserBingo in renewGame.
 */
using System;
using System.Collections.Generic;
using Valvador;
using Valvador.LitJson;

namespace BRIDEREN
{
	/// <summary>
	/// Each field maps to a three-letter JSON key, and booleanData carries completion flags as ints
	/// rather than bools, one per number.
	/// </summary>
	public class UserBingo
	{
	    // 진행 중인 라운드.
	    [JsonProperty("rnd")]
        public int round;
        // 저장된 숫자 데이터.
        [JsonProperty("ndt")]
        public List<int> numberData;
        // 숫자별 완료 여부.
        [JsonProperty("bdt")]
        public List<int> booleanData;
        // 아이템 리스트.
        [JsonProperty("idt")]
        public List<UserBingoEventLineReward> itemData;
        // 보유 포인트.
        [JsonProperty("pnt")]
        public int point;
        // 보유 포인트.
        [JsonProperty("fpt")]
        public int fixPoint;
        // 사용 포인트.
        [JsonProperty("upt")]
        public int usedPoint;
        // 누적 횟수.
        [JsonProperty("als")]
        public int accrueLines;
        // 시작일.
        [JsonProperty("std")]
        public DateTime startDtm;
        // 종료일.
        [JsonProperty("end")]
        public DateTime endDtm;
        // 누적 보상.
        [JsonProperty("aai")]
        public Item availableAccrueItem;
        
        // 체크 여부.
        [JsonProperty("ckd")]
        public bool check;
        
        // 비용 레벨별 포인트.
	    [JsonProperty("bpc")]
	    public int bingoPointCost;
        // 비용 레벨별 포인트.
        [JsonProperty("fpc")]
        public int fixPointCost; // 비용 레벨별 포인트.
        // 적중시 획득 포인트.
        [JsonProperty("fec")]
        public int fixEarnPoint;
    }

    public class UserBingoEventLineReward
    {
        /// <summary>
        /// linePosition ties the reward to a bingo line; the same class is used in both
        /// UserBingo.itemData and BingoResult.lineReward.
        /// </summary>
        [JsonProperty("lps")]
        public int linePosition;
        [JsonProperty("typ")]
        public ItemType rewardItemType;
        [JsonProperty("id")]
        public long rewardItemId;
        [JsonProperty("amt")]
        public int amount;
        /// <summary>
        /// Nullable, so a line reward can arrive with no receive time at all.
        /// </summary>
        [JsonProperty("rcv")]
        public DateTime? receiveDtm;
    }

    public class BingoResult
    {
        [JsonProperty("num")]
        public int number;
        [JsonProperty("dpc")]
        public bool duplicated;
        [JsonProperty("lrw")]
        public List<UserBingoEventLineReward> lineReward;
        [JsonProperty("lar")]
        public List<Item> lineAccrueReward;
        [JsonProperty("apr")]
        public Item accruePointReward;
        /// <summary>
        /// Reuses the full UserBingo JSON shape nested inside the draw result.
        /// </summary>
        [JsonProperty("rng")]
        public UserBingo renewGame;
        [JsonProperty("als")]
        public int accrueLines;
        [JsonProperty("pnt")]
        public int point;
        [JsonProperty("fpt")]
        public int fixPoint;
    }
}
