/*
 * Serializable record for one task: its id, type, the target value that completes it, and display
 * text.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

[Serializable]
public class TaskConfig
{
    public Int32 iTaskID;
    public TaskManager.TaskType eTaskType;
    public Int32 iTaskValue;
    public string sTaskDescribe = string.Empty;
    public string sTaskIcon = string.Empty;
    public string sNextGoalDescribe = string.Empty;
}
