/*
 * On enable, replaces the serialized dropTask with the entry of the same name from the level's
 * task collection. ActivateItemAndTask then enables the drop spot and reopens that live task,
 * resetting only its first task and that task's first condition.
 */
using System;
using Interfaces.Tasks;
using UnityEngine;
using UnityEngine.Events;

public class Bg_Activate_Task : MonoBehaviour
{
    public GameObject dropspotObj;
    public TaskCollection dropTask;

    private void OnEnable()
    {
        dropTask = Array.Find(LevelManager.instance.singleLevel.taskCollection,
            x=> x.name.Equals(dropTask.name));
    }

    public void ActivateItemAndTask()
    {
        dropspotObj.GetComponent<Collider2D>().enabled = true;
        dropspotObj.GetComponent<DropSpotObject>().isActive = true;
        dropTask.tasks[0].isCompleted = false;
        dropTask.tasks[0].conditions[0].completed = false;
        dropTask.isActive = true;
        dropTask.isFinished = false;
    }
}
