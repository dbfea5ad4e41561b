using Valvador;

/// <summary>
/// 사운드 테스트 툴. 개발시 테이블 생성 및 추가할 프로퍼티 주석
/// </summary>
/// <date>2017-04-26</date>
public class SoundTableProperty
{
    /// <summary>
    /// One entry of the sound table used by the sound test tool.
    /// </summary>
    public bool bundle;
    public string filename;
    public SoundType type;
}
