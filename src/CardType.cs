/// <summary>
/// カードの種類（値はCommonManagerの定数から取る）
/// </summary>
public enum E_CARD
{
	ARA = CommonManager.ENEMY,   //アラベスク（数字）カード
	DIR = CommonManager.CHARA,   //方向指定カード
	OHUDA = CommonManager.OMIKUJI, //陰陽符
	NONE = CommonManager.NONE,   //空
	TAP = CommonManager.TAP,    //タップ済み
	PINK = CommonManager.OMIKUJI,  //数字カードの絵（GetSprite: enemy1）
	BLUE = CommonManager.CHARA,  //数字カードの絵（GetSprite: enemy2）
}

/// <summary>
/// setDataに渡す特別な値
/// </summary>
public enum E_SET
{
	OHUDA = CommonManager.OMIKUJI,
	DIR = CommonManager.CHARA,
}

/// <summary>
/// 方向（CommonManager.MoveLoopと同じ）
/// </summary>
public enum E_DIR
{
	NONE = CommonManager.NONE,
	UP = CommonManager.UP,
	LEFT = CommonManager.LEFT,
	DOWN = CommonManager.DOWN,
	RIGHT = CommonManager.RIGHT,
}

/// <summary>
/// Tapの戻り値
/// </summary>
public enum E_RETURN
{
	NONE = CommonManager.NONE,
	MISS = CommonManager.MISS,
}
