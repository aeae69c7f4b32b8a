/*
 * Runs one child: the one whose index equals the shared gameDifficulty value. After that child
 * reports, executionStatus is no longer Inactive, so CanExecute returns false and no further child
 * starts. OnEnd and a conditional abort set it back to Inactive for the next run.
 */
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("The selector task is similar to an \"or\" operation. It will return success as soon as one of its child tasks " +
                     "return success. If a child task returns failure then it will sequentially run the next task. If no child task returns success " +
                     "then it will return failure.")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=26")]
    [TaskIcon("{SkinColor}SelectorIcon.png")]
    public class DifficultySelector : Composite
    {
        private int currentChildIndex;
        private TaskStatus executionStatus = TaskStatus.Inactive;
        [Tooltip("set how fast the enemy reacts. 0 easy, 1 hard, 2 veteran")]
        public SharedInt gameDifficulty;
        /// <summary>
        /// The child index comes from gameDifficulty, not from the stored field. A value of 2
        /// selects the third child, so the value must stay below the child count.
        /// </summary>
        public override int CurrentChildIndex()
        {
            return gameDifficulty.Value;
        }

        public override bool CanExecute()
        {
            return executionStatus == TaskStatus.Inactive;
        }

        public override void OnChildExecuted(TaskStatus childStatus)
        {
            currentChildIndex = gameDifficulty.Value;
            executionStatus = childStatus;
        }

        public override void OnConditionalAbort(int childIndex)
        {
            currentChildIndex = gameDifficulty.Value;
            executionStatus = TaskStatus.Inactive;
        }

        public override void OnEnd()
        {
            executionStatus = TaskStatus.Inactive;
            currentChildIndex = 0;
        }
    }
}
