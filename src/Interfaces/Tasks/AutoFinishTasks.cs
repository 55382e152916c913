/*
 * Serializable settings pairing a task collection with a stayActive flag.
 */
namespace Interfaces.Tasks
{
    [System.Serializable]
    public class AutoFinishTasks
    {
        public TaskCollection autoFinishTask;
        public bool stayActive;
    }
}
