/*
 * Sends attack orders through the agent's BehaviorEventListener, either at a fixed target or at a
 * candidate chosen on each update. Candidates come from a scene-wide tag search or, with no tag,
 * from colliders on objectLayerMask within magnitude. With useTagsAndTarget the fixed target is
 * seeded first. The choice is the nearest candidate whose squared distance lies strictly between
 * minimalAttackDistance and maximalAttackDistance and that passes a 360-degree sight test. It is
 * also written to returnedObject, and the task keeps running.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskCategory("Action")]
    
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class TankAttack : Action
    {
        private GameObject Turret;
        private BehaviorEventListener listener;
        public LayerMask objectLayerMask;
        [Tooltip("if you want to object to attack multiple enemy set this to true")]
        public SharedBool useTags = false;
        public SharedBool useTagsAndTarget;
        public SharedFloat magnitude = 5;
        [Tooltip("tag of the object you want to attack")]
        public SharedString targetTag;
        private List<GameObject> objects = new List<GameObject>();
        private List<float> objectdistance = new List<float>();
        [Tooltip("object you want to attack")]
        public SharedGameObject target;
        public SharedGameObject returnedObject;
        private float lastDistance;
        private GameObject attackTarget;
        public SharedFloat minimalAttackDistance;
        public SharedFloat maximalAttackDistance;
        /// <summary>
        /// Bit mask for the built-in "Ignore Raycast" layer, passed to the sight test.
        /// </summary>
        LayerMask ignoreLayerMask = 1 << LayerMask.NameToLayer("Ignore Raycast");

        public override void OnAwake()
        {

            listener = GetComponent<BehaviorEventListener>();

            if (listener == null)
            {
                Debug.LogError("There is no BehaviorEventListener attached to the BehaviorAgent");
            }
            if (useTagsAndTarget.Value)
            {
                useTags.Value = true;
            }
            // Choosing once at wake sets attackTarget before the first update.
            if (useTags.Value || useTagsAndTarget.Value)
            {
                FindShipsWithTags();
                choseTarget();
                useTags.Value = true;
            }
            
            

        }
        public override TaskStatus OnUpdate()
        {

            if (useTags.Value == false)
            {
                if (listener != null && target.Value != null)
                {
                    listener.ShipAttack(target.Value);
                }
            }
            else
            {
                returnedObject.Value = null;
                
               // The list is refilled only once it is empty, and destroyed candidates are dropped
               // before each choice.
               if(objects.Count==0)
                {
                    FindShipsWithTags();
                }
                
                objects.RemoveAll(o => o == null);
                returnedObject.Value = choseTarget();
                if (returnedObject.Value != null)
                {
                    listener.ShipAttack(returnedObject.Value);
                }
                
            }
            return TaskStatus.Running;
        }



        public void FindShipsWithTags()
        {
            // The fixed target is added only to an empty list, which puts it first.
            if (useTagsAndTarget.Value == true && objects.Count == 0)
            {
                objects.Add(target.Value);
            }
            if (!string.IsNullOrEmpty(targetTag.Value))
            {

                GameObject[] nearObjects = GameObject.FindGameObjectsWithTag(targetTag.Value);

                for (int i = 0; i < nearObjects.Length; i++)
                {
                    objects.Add(nearObjects[i]);

                }

            }
            else
            {
                Collider[] nearObjects = Physics.OverlapSphere(transform.position, magnitude.Value, objectLayerMask.value);
                for (int i = 0; i < nearObjects.Length; i++)
                {
                    objects.Add(nearObjects[i].gameObject);

                }
            }
        }
        /// <summary>
        /// Both limits are compared with squared distances, so minimal 25 and maximal 400 accept
        /// candidates between 5 and 20 units away. Of candidates at 10 units (100) and 15 units
        /// (225), the nearer one that is in sight wins. Returns null when no candidate qualifies,
        /// but an empty list skips the reset and returns the previous choice.
        /// </summary>
        public GameObject choseTarget()
        {
            lastDistance = 0;
            objectdistance = new List<float>();
            for (int i = 0; i < objects.Count; i++)
            {
                float ifDistance = Vector3.SqrMagnitude(this.transform.position - objects[i].transform.position);
                objectdistance.Add(ifDistance);
            }
            for (int i = 0; i < objects.Count; i++)
            {
                // The search starts from the band's outer edge with no target, so only a candidate
                // inside the band and in sight is taken.
                if (i == 0)
                {
                    lastDistance = maximalAttackDistance.Value;
                    attackTarget = null;
                }

                if (objectdistance[i] < lastDistance)
                {
                    if (objectdistance[i] > minimalAttackDistance.Value && objectdistance[i] < maximalAttackDistance.Value)
                    {
                        // Uses a full 360-degree view with zero offsets and maximalAttackDistance
                        // as the view distance. Only a non-null result accepts the candidate.
                        GameObject see = MovementUtility.WithinSight(this.transform, Vector3.zero, 360, maximalAttackDistance.Value, objects[i], Vector3.zero, ignoreLayerMask);
                        if (see != null)
                        {
                            lastDistance = objectdistance[i];
                            attackTarget = objects[i];

                        }
                    }
                    

                }

            }


            return attackTarget;
        }
    }
}
