//// 맵의 적 등장 정보 한 줄 (Resources/Tables/Spawn.json)
[System.Serializable]
public class SpawnData
{
	public int SpawnIndex;
	public int AreaIndex;
	public int Wave;
	public int SpawnPointIndex;
	public int UnitIndex;
	public int UnitGroupIndex;
	public int UnitLevel = 1;
	public float SpawnTime;
}
