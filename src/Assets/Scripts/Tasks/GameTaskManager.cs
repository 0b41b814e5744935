/*
 * Keeps an ordered list of tasks that are unique by ID, and matches tasks by exact string
 * comparison. Tasks are saved as ID strings only. On load the description keys are rebuilt from
 * the IDs as "TASK_" + ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameTaskManager 
{
	public List<GameTask> AllTasks = new List<GameTask>();

	public GameTaskManager()
	{
	}

	public bool HasTask(string ID)
	{
		return GetTaskIndex(ID) != -1;
	}

	protected int GetTaskIndex(string ID)
	{
		for (int i = 0; i < AllTasks.Count; i++)
		{
			GameTask task = AllTasks[i];
			if (task.ID == ID)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns null if the ID is already present, so the list never holds two tasks with the same
	/// ID.
	/// </summary>
	public GameTask AddTask(string ID)
	{
		if (HasTask(ID))
		{
			return null;
		}
		
		GameTask task = new GameTask();
		task.ID = ID;
		task.DescriptionID = "TASK_" + ID;
		
		AllTasks.Add(task);
		
		return task;
	}

	public GameTask GetTask(string id)
	{
		foreach (GameTask task in AllTasks)
		{
			if (task.ID == id)
				return task;
		}
		
		return null;
	}
	
	public bool RemoveTask(string ID)
	{
		int index = GetTaskIndex(ID);
		if (index != -1)
		{
			AllTasks.RemoveAt(index);
			return true;
		}
		
		return false;
	}

	public void Clear()
	{
		AllTasks.Clear();
	}

	public string GetAllDescriptions()
	{
		if (AllTasks.Count == 0)
		{
			return string.Empty;
		}
		
		string descs = string.Empty;
		foreach (GameTask task in AllTasks)
		{
			descs += task.Description + "\n"; 
		}
		
		// Removes the trailing newline; tasks "A" and "B" give "A\nB\n", which becomes "A\nB".
		return descs.Substring(0, descs.Length - 1); // remove last '\n'
	}

	/// <summary>
	/// Replaces the current list. Every child node's content is used as an ID whatever the node's
	/// name, and duplicate IDs are dropped by AddTask.
	/// </summary>
	public void LoadFromXML(XMLNode taskNode)
	{
		Clear();
		
		for (int i = 0; i < taskNode.NodeCount; i++)
		{
			XMLNode task = taskNode.Nodes[i];
			string ID = task.Content;
			
			AddTask(ID);
		}
	}

	public void SaveToXML(XMLNode holder)
	{
		holder.DeleteNode("Tasks");
		XMLNode taskNode = holder.AddNode("Tasks");
		
		foreach (GameTask task in AllTasks)
		{
			taskNode.AddString("TASK", task.ID);
		}
	}
}
