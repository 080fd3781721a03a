/// <summary>
/// table/EventData 한 줄: 조건(EventType, EventParm1, EventParm2 다섯 칸)이 모두 맞으면 Event_Unit 의
/// 소환 비율에 Event_Value 를 더한다.
/// </summary>
public struct STRUCT_EVENTDATA
{
	public int Event_Unit;
	public int Event_Value;
	public int[] EventType;
	public int[] EventParm1;
	public int[] EventParm2;
}
