public static class UnicodeUtils {
	public static string UpArrow = "▲";
	public static string DownArrow = "▼";

	/// <summary>입력값에 대한 논리적인 유니코드 처리를 합니다.</summary>
	/// <param name="text">입력된 텍스트</param>
	/// <param name="charIndex">문자열에 문자를 삽입할 곳의 인덱스</param>
	/// <param name="addedChar">입력된 문자</param>
	/// <returns>유니코드에 대한 논리처리후 결과</returns>
	public static char ValidateInput(string text, int charIndex, char addedChar) {
        // char 자료형은 2bytes로 구성되어 있으며, 두개의 char 가 조합됐을 경우 한개의 문자표현이 가능하다.
        if (char.IsLowSurrogate(addedChar))
        {
            return '\0';
        }
        else if (char.IsHighSurrogate(addedChar))
        {
            return '*';
        }
        else if (addedChar >= 8448 && addedChar <= 9983)
        {
            return '*';
        }
        else if (addedChar == 12951 || addedChar == 12953)
        {
            return '*';
        }

        return addedChar;
    }

    // 이모지, 특수문자 체크
    public static bool IsAnotherEmoji(char ch)
    {
        var isCheck = false;
        // The range runs from the digit '1' up to U+E210, so it includes most letters, digits and
        // Hangul as well.
        if (ch >= '1' && ch <= '\uE210')
        {
            isCheck = true;
        }
        return isCheck;
    }

    /// <summary>한글에 대한 유니코드 범위</summary>
    /// <param name="ch">체크할 문자</param>
    /// <returns>한글에 대한 유니코드 범위에 안에 들어있는지 유무</returns>
    public static bool IsHangul(char ch) {
		return ch >= '\uAC00' && ch <= '\uD7AF';
	}
	
	/// <summary>CJK에 대한 유니코드 범위</summary>
	/// <param name="ch">체크할 문자</param>
	/// <returns>CJK에 대한 유니코드 범위에 안에 들어있는지 유무</returns>
	public static bool IsCjkIdeograph(char ch) {
		// Unified ideographs up to U+9FCC, then Extension A, then compatibility ideographs.
		if(ch >= '\u4E00' && ch <= '\u9FCC') {
			return true;
		}
		if(ch >= '\u3400' && ch <= '\u4DB5') {
			return true;
		}
		if(ch >= '\uF900' && ch <= '\uFAFF') {
			return true;
		}
		return false;
	}

	/// <summary>일본 히라가나에 대한 유니코드 범위</summary>
	/// <param name="ch">체크할 문자</param>
	/// <returns>히라가나에 대한 유니코드 범위에 안에 들어있는지 유무</returns>
	public static bool IsHiragana(char ch) {
		return ch >= '\u3040' && ch <= '\u309F';
	}

	/// <summary>일본 가타가나에 대한 유니코드 범위</summary>
	/// <param name="ch">체크할 문자</param>
	/// <returns>가타가나에 대한 유니코드 범위에 안에 들어있는지 유무</returns>
	public static bool IsKatakana(char ch) {
		return ch >= '\u30A0' && ch <= '\u30FF';
	}

	/// <summary>중국어 들어있는지 체크</summary>
	/// <param name="str">체크할 문자열</param>
	/// <returns>중국어가 들어있는지 유무</returns>
	public static bool ContainsChinese(string str) {
		var results = false;
		foreach(char ch in str) {
			if(IsCjkIdeograph(ch)) {
				results = true;
				break;
			}
		}
		return results;
	}

	/// <summary>일본어가 들어있는지 체크</summary>
	/// <param name="str">체크할 문자열</param>
	/// <returns>일본어가 들어있는지 유무</returns>
	public static bool ContainsJapanese(string str) {
		var results = false;
		foreach(char ch in str) {
			if(IsHiragana(ch) || IsKatakana(ch)) {
				results = true;
				break;
			}
		}
		return results;
	}

	/// <summary>한글 구성으로 되어있는지 체크</summary>
	/// <param name="str">체크할 문자열</param>
	/// <returns>한글으로 구성되어있는지 유무</returns>
	public static bool IsKorean(string str) {
		// An empty string returns true because no character fails the check; the same holds for
		// IsJapanese and IsChinese.
		var results = true;
		foreach(var ch in str) {
			// Separators such as spaces are allowed, but digits and punctuation make the result
			// false.
			if(IsHangul(ch) == false && char.IsSeparator(ch) == false) {
				results = false;
				break;
			}
		}
		return results;
	}

	/// <summary>일본어 구성으로 되어있는지 체크</summary>
	/// <param name="str">체크할 문자열</param>
	/// <returns>일본어으로 구성되어있는지 유무</returns>
	public static bool IsJapanese(string str) {
		var results = true;
		foreach(var ch in str) {
			if((IsHiragana(ch) == false && IsKatakana(ch) == false) && char.IsSeparator(ch) == false) {
				results = false;
				break;
			}
		}
		return results;
	}

	/// <summary>중국어 구성으로 되어있는지 체크</summary>
	/// <param name="str">체크할 문자열</param>
	/// <returns>중국어으로 구성되어있는지 유무</returns>
	public static bool IsChinese(string str) {
		var results = true;
		foreach(var ch in str) {
			if(IsCjkIdeograph(ch) == false && char.IsSeparator(ch) == false) {
				results = false;
				break;
			}
		}
		return results;
	}

	/// <summary>물음표인지 체크</summary>
	/// <param name="ch">체크할 문자</param>
	/// <returns>물음표이면 true</returns>
	public static bool IsQuestionMark(char ch) {
		// Matches both the ASCII and the full-width question mark.
		return ch == '?' || ch == '？';
	}
}
