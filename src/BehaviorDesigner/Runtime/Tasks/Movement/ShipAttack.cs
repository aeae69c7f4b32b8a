/*
 * Forwards an attack order to the agent's BehaviorEventListener on every update and keeps running.
 * With useTags off it passes the fixed target. With useTags on it keeps a candidate list and
 * passes the nearest candidate, also publishing it through returnedObject. Candidates come from a
 * scene-wide tag search or, with no tag, from colliders on objectLayerMask within magnitude of the
 * agent. useTagsAndTarget puts the fixed target first in the list and turns tag mode on at wake.
 */
using System.Collections.Generic;
using UnityEngine;


        namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskCategory("Action")]
    
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}FollowIcon.png")]
    public class ShipAttack :Action
    {
        /// <summary>
        /// Receives the attack calls. When it is missing an error is logged, and in fixed-target
        /// mode nothing is sent.
        /// </summary>
        protected BehaviorEventListener listener;
        public LayerMask objectLayerMask;
        [Tooltip("if you want to object to attack multiple enemy set this to true")]
        public SharedBool useTags = false;
        public SharedBool useTagsAndTarget;
        public SharedFloat magnitude = 5;
        [Tooltip("tag of the object you want to attack")]
        public SharedString targetTag;
        /// <summary>
        /// Holds the candidates; objectdistance holds their squared distances at the same indices
        /// and is rebuilt on each choice.
        /// </summary>
        protected List<GameObject> objects=new List<GameObject>();
        protected List<float> objectdistance = new List<float>();
        [Tooltip("object you want to attack")]
        public SharedGameObject target;
        public SharedGameObject returnedObject;
        protected float lastDistance;
        protected GameObject attackTarget;
      
        public override void OnAwake()
        {
            
            listener = GetComponent<BehaviorEventListener>();
            
            if (listener == null)
            {
                Debug.LogError("There is no BehaviorEventListener attached to the BehaviorAgent");
            }
            if (useTagsAndTarget.Value)
            {
                Debug.Log("11");
                useTags.Value = true;
            }
           // Filling the list and choosing once at wake gives attackTarget a value before the
           // first update.
           if(useTags.Value || useTagsAndTarget.Value)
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
                
                // Candidates are collected only while the list is empty, so later arrivals are not
                // added. Destroyed entries are dropped before choosing.
                if (objects.Count == 0)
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
            // The fixed target is added only to an empty list, so it lands in the first slot once
            // per refill.
            if (useTagsAndTarget.Value==true && objects.Count == 0)
            {
                objects.Add(target.Value);
            }
            // The tag search covers the whole scene regardless of distance. The sphere test is
            // used only when the tag is empty.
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
                // magnitude is the search radius in world units.
                Collider[] nearObjects = Physics.OverlapSphere(transform.position, magnitude.Value, objectLayerMask.value);
                for (int i = 0; i < nearObjects.Length; i++)
                {
                    objects.Add(nearObjects[i].gameObject);

                }
            }
        }
        /// <summary>
        /// Picks the nearest candidate by squared distance, and ties keep the earlier one: with
        /// distances 9, 4, 4 the second object wins. An empty list skips both loops and returns the
        /// attackTarget left by the previous call.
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
                if (i == 0)
                {
                    lastDistance = objectdistance[i];
                    attackTarget = objects[i];
                }
                
                if (objectdistance[i] < lastDistance)
                {
                    lastDistance = objectdistance[i];
                    attackTarget = objects[i];

                }

            }


            return attackTarget;
        }
    }
}
