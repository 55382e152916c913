/*
 * Walks a level's task data to find the next thing the player should be hinted about, and shows a
 * hint for it. ShowHint picks the task collections in the current hint group, then steps down from
 * collection to task to condition, taking the first unfinished one at each level. The chosen
 * condition's event type decides which hint method runs, and Update then polls that condition each
 * frame. When the condition completes, the task's and collection's completion is recalculated and
 * the descent resumes from the task level. When a group has no active unfinished collection left,
 * the group index moves on.
 */
using System.Collections.Generic;
using Interfaces;
using Interfaces.Tasks;
using UnityEngine;

public class HintController : MonoBehaviour
{
   /// <summary>
   /// Public, so Unity shows it in the Inspector: the "--&gt;"-joined names of the current group,
   /// in the order they will be checked.
   /// </summary>
   public string currentTaskGroupNames;
   public string currentTaskCollectionName;
   public string currentTaskName;
   public string currentConditionName;
   
   /// <summary>
   /// Highest hintGroup of any collection in the level; ShowHint stops once currentTaskGroupIndex
   /// passes it. It starts at 0, so negative group numbers never raise it.
   /// </summary>
   private int lastTaskGroupIndex = 0;
   private int currentTaskGroupIndex = 0;
   private List<TaskCollection> currentTaskGroup;
   private TaskCollection currentTaskCollection;
   private SingleTask currentTask;
   private TaskCondition currentCondition;
   /// <summary>
   /// Set once a hint is shown, so Update knows to poll currentCondition for completion.
   /// </summary>
   private bool listenConditionCompleted = false;
   private void Start()
   {
      GetLastTaskGroupIndex();
   }

   //Izvuci najveci index hint grupe i smjestiti u lastTaskGroupIndex da znam do kad da trazim hint
   void GetLastTaskGroupIndex()
   {
      // Runs in Start, so the level must already be loaded on SingleLevelController.instance by
      // then.
      foreach (TaskCollection t in SingleLevelController.instance.level.taskCollection)
      {
         if(t.hintGroup > lastTaskGroupIndex)
            lastTaskGroupIndex = t.hintGroup;
      }
   }
   
   /*1.Da se dohvate task grupe koji pripadaju currentTaskGroupIndex
    * 2.Da se pokoci null
    * 3.Da se pokrene da se uradi prvi task u task grupi
    */
   public void ShowHint()
   {
      Debug.Log("HINT ShowHint");

      // Index past the last group, so every hint group has been handled.
      if (currentTaskGroupIndex > lastTaskGroupIndex)      //Odradio sam sve hintove za taj nivo
      {
         AllTasksDone();
         return;
      }
      
      currentTaskGroup = GetTaskGroupWithIndex(currentTaskGroupIndex);
      if (currentTaskGroup.Count > 0)
      {
         ShowHintForCurrentTaskGroup();
      }
      else
      {
         Debug.LogError("No HintGroup with index " + currentTaskGroupIndex);
      }
   }

   /// <summary>
   /// For each collection in group `index`, its unfinished dependents from other groups are added
   /// just before it, so they are hinted first. Example: A in group 1 depends on unfinished B in
   /// group 3, giving [B, A] and the names "--&gt;B--&gt;A". A dependent shared by two collections
   /// is added twice.
   /// </summary>
   List<TaskCollection> GetTaskGroupWithIndex(int index)
   {
      Debug.Log("HINT GetTaskGroupWithIndex " + index);
      currentTaskGroupNames = "";
      List<TaskCollection> taskGroup = new List<TaskCollection>();
      foreach (TaskCollection t in SingleLevelController.instance.level.taskCollection)
      {
         if (t.hintGroup == index)
         {
            foreach (TaskCollection d in t.dependentTasks)  //Da se dodaju u listu svi dependentTasks
            {
               if (d.hintGroup != index && !d.isFinished)
               {
                  currentTaskGroupNames += "-->" + d.taskCollectionName;
                  taskGroup.Add(d);
               }
            }
            currentTaskGroupNames += "-->" + t.taskCollectionName;
            taskGroup.Add(t);
         }
      }

      return taskGroup;
   }

   void ShowHintForCurrentTaskGroup()
   {
      // The same non-null collection as last time means its hint is already in progress, so
      // nothing is restarted. Null is never caught by this check, so an empty result always
      // reaches HintFinished.
      TaskCollection currentTaskCollection = GetFirstUncompletedTaskCollection();
      if (currentTaskCollection != null && currentTaskCollection == this.currentTaskCollection)
      {
         Debug.LogError("UZEO ISTI TASK COLLECTION");
         return;
      }
      this.currentTaskCollection = currentTaskCollection;

      if (currentTaskCollection != null)
         ShowHintForCurrentTaskCollection();
      else
      {
         Debug.Log("<color=red>CurrentTaskCollection null</color>");
         HintFinished();
      }
   }
   
   TaskCollection GetFirstUncompletedTaskCollection()
   {
      Debug.Log("HINT GetFirstUncompletedTaskCollection");
      foreach (TaskCollection t in currentTaskGroup)
      {
         if (t.isActive && !t.isFinished)
         {
            currentTaskCollectionName = t.taskCollectionName;
            Debug.Log("HINT vracam " + currentTaskCollectionName);
            return t;
         }
      }

      Debug.Log("HINT vracam null");
      currentTaskCollectionName = "";
      return null;
   }
   
   void ShowHintForCurrentTaskCollection()
   {
      SingleTask currentTask = GetFirstUncompletedTask();
      // Unlike the collection check, null == null also counts as the same task here, which ends
      // the descent.
      if (currentTask == this.currentTask)
      {
         Debug.LogError("UZEO ISTI TASK");
         return;
      }
      this.currentTask = currentTask;
      Debug.Log("HINT ShowHintForTaskCollection currentTask " + (currentTask == null));

      if(currentTask != null)
          ShowHintForSingleTask();
      else
      {
          Debug.Log("<color=red>CurrentTask null</color>");
          // Every task in this collection is done, so the search goes back to the collection
          // level, where a different collection may now come first.
          ShowHintForCurrentTaskGroup();       //Drugi poziv za task collection u task grupi
      }
   }

   SingleTask GetFirstUncompletedTask()
   {
      Debug.Log("HINT GetFirstUncompletedTask");
      // Stops the search when the collection is already finished, even if some of its tasks are
      // not marked completed.
      if (currentTaskCollection.isFinished)     //Samo iz sigurnosti da se ne bi pustilo dok je task finišan
         return null;
      foreach (SingleTask t in currentTaskCollection.tasks)
      {
         if (!t.isCompleted)
         {
            currentTaskName = t.taskName;
            Debug.Log("HINT vracam " + currentTaskName);
            return t;
         }
      }
      
      currentTaskName = "";
      Debug.Log("HINT vracam null");
      return null;
   }

   void ShowHintForSingleTask()
   {
      TaskCondition currentCondition = GetFirstUncompletedCondition();
      if (currentCondition == this.currentCondition)
      {
         Debug.LogError("UZEO ISTI CONDITION");
         return;
      }
      this.currentCondition = currentCondition;
      Debug.Log("HINT ShowHintForSingleTask currentCondition" + (currentCondition == null));
      if (currentCondition != null)
         ShowHintForCondition();       
      else
      {
         Debug.Log("<color=red>CurrentCondition null</color>");
         // Every condition of this task is met, so the search goes back up to look for the next
         // uncompleted task.
         ShowHintForCurrentTaskCollection();          //Treci poziv za task collection u task group
      }
   }

   TaskCondition GetFirstUncompletedCondition()
   {
      Debug.Log("HINT GetFirstUncompletedCondition");
      if (currentTask.isCompleted)
         return null;
      
      // AND task: the first unmet condition is the hint target.
      if (currentTask.conditionLinkIsAnd)
      {
         Debug.Log("HINT " + currentTask.taskName + " conditionLinkIs AND");
         foreach (TaskCondition c in currentTask.conditions)
         {
            if (!c.completed)
            {
               Debug.Log("HINT vracam " + currentConditionName);
               return c;
            }
         }
         currentConditionName = "";
         Debug.Log("HINT vracam null");
         return null;
      }
      else
      {
         // OR task: a single met condition satisfies the whole task, so none is returned.
         // Otherwise the first condition is hinted, which needs the list to have at least one
         // entry.
         Debug.Log("HINT " + currentTask.taskName + " conditionLinkIs OR");
         foreach (TaskCondition c in currentTask.conditions)
         {
            if (c.completed)
            {
               currentConditionName = "";
               Debug.Log("HINT vracam null");
               return null;
            }
         }
         Debug.Log("HINT vracam " + currentConditionName);
         return currentTask.conditions[0];
      }
   }

   void ShowHintForCondition()
   {
      Debug.Log("HINT ShowHintForCondition currentCondition==null " + (currentCondition == null));
      // Every hint is given this component's own transform as its position. Events that are not
      // listed show no hint, but the condition is still polled.
      switch (currentCondition.conditionEvent)
      {
         case ConditionEvent.Clicked:
         case ConditionEvent.Collected:
         case ConditionEvent.Selected:
         case ConditionEvent.Deselected:
            ShowClickHint(transform);
            break;
         
         case ConditionEvent.DroppedOn:
            ShowDropHint(transform, transform);
            break;
         
         case ConditionEvent.StayInTime:
            ShowStayInTimeHint(transform, transform);
            break;
         
         case ConditionEvent.StayOnMove:
            ShowStayOnMoveHint(transform, transform);
            break;
      }

      // From here on Update checks currentCondition every frame.
      listenConditionCompleted = true;
   }

   void ShowClickHint(Transform position)
   {
      Debug.Log("HINT ShowClickHint");
   }

   void ShowDropHint(Transform position1, Transform position2)
   {
      Debug.Log("HINT ShowDropHint");
   }

   void ShowStayInTimeHint(Transform position1, Transform position2)
   {
      Debug.Log("HINT ShowStayInTimeHint");
   }

   void ShowStayOnMoveHint(Transform position1, Transform position2)
   {
      Debug.Log("HINT ShowStayOnMoveHint");
   }

   void Update()
   {
      if (listenConditionCompleted)
      {
         // The flag is cleared before the refresh so the same completion is handled only once.
         if (currentCondition.completed)
         {
            listenConditionCompleted = false;
            Debug.Log("HINT Condition completed");
            RefreshCompleted();
            // The descent restarts at the task level. Because currentCondition still holds the
            // finished condition, the next uncompleted condition is always a different one.
            ShowHintForSingleTask();
         }
      }
   }

   /*Provjeriti trenutni task jesu mu uslovi ispunjeni
    * Provjeriti taskCollection jesu mu svi taskovi ispunjeni
    */
   void RefreshCompleted()
   {
      bool allConditionsCompleted;
      // AND: every condition must be met. An empty list leaves this true.
      if (currentTask.conditionLinkIsAnd)
      {
         allConditionsCompleted = true;
         foreach (TaskCondition t in currentTask.conditions)
         {
            if (!t.completed)
            {
               allConditionsCompleted = false;
               break;
            }
         }
      }
      else
      {
         // OR: any one met condition is enough. An empty list leaves this false.
         allConditionsCompleted = false;
         foreach (TaskCondition t in currentTask.conditions)
         {
            if (t.completed)
            {
               allConditionsCompleted = true;
               break;
            }
         }
      } 
      currentTask.isCompleted = allConditionsCompleted;
      
      // The collection counts as finished only if all of its tasks are completed. FinishTask
      // receives the collection itself as its argument.
      bool allTasksCompleted = true;
      foreach (SingleTask t in currentTaskCollection.tasks)
      {
         if (!t.isCompleted)
         {
            allTasksCompleted = false;
            break;
         }
      }

      if (allTasksCompleted)
         currentTaskCollection.FinishTask(currentTaskCollection);
      else
         currentTaskCollection.isFinished = false;
   }

   void AllTasksDone()
   {
      Debug.Log("HINT <color=blue>AllTasksDone</color>");
   }
   
   void HintFinished()
   {
      // The next ShowHint call moves to the following hint group.
      currentTaskGroupIndex++;
      Debug.Log("HINT <color=green>HintFinished</color>");
   }

   public void SetHintGroupDone(int groupID)
   {
      Debug.Log("HINT SetHintGroupDone:" + groupID);
      // Moves the index forward to groupID but never back. Example: at index 2,
      // SetHintGroupDone(1) does nothing and SetHintGroupDone(4) jumps to 4.
      if(currentTaskGroupIndex  < groupID)
         currentTaskGroupIndex = groupID;
   }
}
