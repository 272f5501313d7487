/// <summary>
/// カードの種類（PlayGUI.Tapの分岐とCommonManagerの定数に合わせる）
/// </summary>
public enum E_CARD
{
	ARA = -3,   //アラベスク（数字）カード
	DIR = -2,   //方向指定カード
	OHUDA = -1, //陰陽符
	NONE = 0,   //空
	TAP = 4,    //タップ済み
	PINK = -1,  //数字カードの絵（GetSprite: enemy1）
	BLUE = -2,  //数字カードの絵（GetSprite: enemy2）
}

/// <summary>
/// setDataに渡す特別な値
/// </summary>
public enum E_SET
{
	OHUDA = -1,
	DIR = -2,
}

/// <summary>
/// 方向（CommonManager.MoveLoopと同じ）
/// </summary>
public enum E_DIR
{
	NONE = 0,
	UP = 1,
	LEFT = 2,
	DOWN = 3,
	RIGHT = 4,
}

/// <summary>
/// Tapの戻り値
/// </summary>
public enum E_RETURN
{
	NONE = 0,
	MISS = 3,
}
