/// <summary>
/// Fixed-size deck of hero UIDs in which an empty string marks a free slot. Out-of-range reads
/// return empty and out-of-range writes are ignored.
/// </summary>
public class DeckInfo
{
	string[] slots;

	public DeckInfo(int slotCount)
	{
		slots = new string[slotCount];
		Clear();
	}

	public int Length { get { return slots.Length; } }

	public string GetSlot(int slot)
	{
		return (slot >= 0 && slot < slots.Length) ? slots[slot] : string.Empty;
	}

	public void SetSlot(int slot, string heroUID)
	{
		// A null UID is stored as empty, so null and empty both mean a free slot.
		if (slot >= 0 && slot < slots.Length)
			slots[slot] = heroUID ?? string.Empty;
	}

	public int FindSlot(string heroUID)
	{
		if (string.IsNullOrEmpty(heroUID))
			return -1;

		// Returns the first slot holding the UID, or -1. Empty input is refused so that free slots
		// never match.
		return System.Array.IndexOf(slots, heroUID);
	}

	public void Clear()
	{
		for (int i = 0; i < slots.Length; ++i)
			slots[i] = string.Empty;
	}

	public int ValidCount()
	{
		int count = 0;
		foreach (string uid in slots)
			if (!string.IsNullOrEmpty(uid))
				++count;
		return count;
	}

	public bool IsValid()
	{
		return ValidCount() > 0;
	}
}
