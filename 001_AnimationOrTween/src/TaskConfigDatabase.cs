/*
 * Unity asset holding the list of task records that TaskManager adopts.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;


public class TaskConfigDatabase : ScriptableObject
{
    public List<TaskConfig> tasks;
}
