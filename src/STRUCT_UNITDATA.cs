/// <summary>
/// table/Unitdata 한 줄: 유닛 프리팹, 소환 비율, 모드, 가격, 속도, 링크/먹기 점수, 설명.
/// </summary>
public struct STRUCT_UNITDATA
{
	public string obj;
	public int GenRate;
	public int CollisionType;
	public int GameMode;
	public int Price;
	public float Speed;
	public float LinkPoint;
	public int EatPoint;
	public string Des;
	public string Msg;
}
