/*
 * Holds quest, weekly dungeon and story quest tables as public arrays on a component. Each setter
 * replaces its array with a new one sized to the list and copies the element references in order,
 * so later adds or removes on the list do not change the array.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestDataStorage : MonoBehaviour
{
    public ResQuest[] QuestData;

    public ResWeeklyDungeonInfo[] WeeklyDungeonData;

    public ResStoryQuest[] StoryQuestData;

    public void SetQuestData(List<ResQuest> inData)
    {
        // A null inData leaves the field null, because the array is cleared before Count is read.
        QuestData = null;
        QuestData = new ResQuest[inData.Count];
        for (int i = 0; i < inData.Count; i++)
            QuestData[i] = inData[i];
    }

    public void SetDataWeeklyDungeon(List<ResWeeklyDungeonInfo> inData)
    {
        WeeklyDungeonData = null;
        WeeklyDungeonData = new ResWeeklyDungeonInfo[inData.Count];
        for (int i = 0; i < inData.Count; i++)
            WeeklyDungeonData[i] = inData[i];
    }

    public void SetDataStoryQuest(List<ResStoryQuest> inData)
    {
        StoryQuestData = null;
        StoryQuestData = new ResStoryQuest[inData.Count];
        for (int i = 0; i < inData.Count; i++)
            StoryQuestData[i] = inData[i];
    }
}
