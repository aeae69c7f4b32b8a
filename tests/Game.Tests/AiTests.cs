/*
 * Exercises enemy behaviour-tree tasks, vehicle and mech AI, pooled effects, ship spawning and
 * water lighting. Each test builds its scene from plain GameObjects and Arena helpers, runs
 * EngineLoop for a set number of frames, and asserts on positions, tree status and the shells in
 * flight. Trees sit either on the object itself (Tree, Agent) or on a child that names the ship as
 * its root object (Brain). Shots are judged by direction through AimedAt, not by where they land.
 * The frame counts between steps are part of each expectation, so timing changes in the game can
 * require new counts.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Basic.UnityVector3;
using BehaviorDesigner.Runtime.Tasks.Movement;
using EVP;
using PathologicalGames;
using UnityEngine;
using UnityEngine.AI;
using WelbeVel.Effects.Impl;
using WelbeVel.Pool.Impl;
using Xunit;

public class AiTests : GameTest
{
    /// <summary>
    /// Looks the player up on every use instead of caching it; FindObjectOfType gives null when no
    /// Player exists.
    /// </summary>
    static Player Player { get { return Object.FindObjectOfType<Player>(); } }

    /// <summary>
    /// Attaches a BehaviorTree to go with root as its root task; Brain and Agent both build on
    /// this.
    /// </summary>
    static BehaviorTree Tree(GameObject go, Task root)
    {
        BehaviorTree tree = go.AddComponent<BehaviorTree>();
        tree.RootTask = root;
        return tree;
    }

    // The tree on a child of the ship, as the enemy prefabs hold it.
    static BehaviorTree Brain(Component ship, Task root)
    {
        GameObject brain = Arena.Child(ship.gameObject, "Brain");
        BehaviorTree tree = Tree(brain, root);
        // RootGameObject tells the tree on the child which object is the ship.
        brain.AddComponent<BehaviorHelper>().RootGameObject = ship.gameObject;
        return tree;
    }

    /// <summary>
    /// Every agent built here carries a Health. The CircleAttack interval test builds its object by
    /// hand precisely to leave Health out.
    /// </summary>
    static NavMeshAgent Agent(string name, Vector3 at, Task root)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        NavMeshAgent agent = go.AddComponent<NavMeshAgent>();
        go.AddComponent<Health>();
        Tree(go, root);
        return agent;
    }

    static void AimedAt(Projectile shell, Vector3 point)
    {
        // transform.forward is unit length and the direction is normalised, so a dot product above
        // 0.9999 allows at most about 0.8 degrees between the shell's heading and the point (acos
        // 0.9999 ≈ 0.0141 rad).
        Assert.True(Vector3.Dot(shell.transform.forward, (point - shell.transform.position).normalized) > 0.9999f);
    }

    static List<GameObject> Global(string name)
    {
        // The cast throws if the global variable holds anything other than a List<GameObject>.
        return (List<GameObject>)GlobalVariables.Instance.GetVariable(name).GetValue();
    }

    static void Field(object o, string name, object value)
    {
        // Writes a private serialized field the component does not expose. FlattenHierarchy only
        // affects static members, so a private field declared on a base class is not found;
        // GetField then returns null and SetValue throws.
        o.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.FlattenHierarchy).SetValue(o, value);
    }

    [Fact]
    public void EnemyTreeOpensFireOnThePlayerThroughItsListener()
    {
        Boot();
        Enemy enemy = Arena.Duel(Arena.Shell<StraightShell>("Flak"));
        // The target is a shared variable named Player, resolved when the tree runs. Ten frames
        // give it time to find the player and fire exactly one Flak shell.
        Tree(enemy.gameObject, new ShipAttack { target = new SharedGameObject { Name = "Player" } });
        EngineLoop.Frames(10);

        Assert.Contains(enemy.gameObject, Global("Enemy"));
        StraightShell shell = Arena.Flying<StraightShell>().Single();
        // The 30 damage and the 35 health left after the hit are fixed expectations, and they move
        // if the Flak damage or the player's starting health changes.
        Assert.Equal(30f, shell.damage);
        // The attack tasks aim one unit above a target's position, here and throughout these
        // tests.
        AimedAt(shell, Player.transform.position + Vector3.up);
        Arena.Hit(shell, Player);
        Assert.Equal(35f, Player.GetComponent<Health>().CurrentHealth);
    }

    [Fact]
    public void HardEnemiesLeadThePlayerButAimOtherTargetsWhereTheyAre()
    {
        Boot();
        EventManager.SetDifficulty((int)DifficultyType.Hard);
        Enemy enemy = Arena.Duel(Arena.Shell<StraightShell>("Flak"));
        AllyShip ally = Arena.Enemy<AllyShip>(new Vector3(60, 0, 160), TankType.Tank1);
        EngineLoop.Frames(2);
        Assert.Contains(ally.gameObject, Global("Targets"));

        Arena.Attack(enemy, Player);
        // On Hard, the first shot at the player goes toward (0,1,1) rather than the player's own
        // position plus one up, so it leads the player. The ally is later shot where it stands.
        AimedAt(Arena.Flying<StraightShell>().Single(), new Vector3(0, 1, 1));
        EngineLoop.Frames(55);
        Arena.Attack(enemy, ally);
        Arena.Attack(enemy, ally);
        Assert.Equal(2, Arena.Flying<StraightShell>().Length);
        AimedAt(Arena.Flying<StraightShell>().Last(), ally.transform.position + Vector3.up);
    }

    [Fact]
    public void TankTasksPickTheNearestTargetInTheirBandLockTheGunsAndFire()
    {
        Boot();
        Enemy enemy = Arena.Duel(Arena.Shell<StraightShell>("Flak"));
        // Of the three tagged targets, the tank must fire at Near. TooNear is expected to fall
        // inside minimalAttackDistance, and Far is further away than Near.
        Arena.Scene<Transform>("Far", new Vector3(0, 0, 20), "Target");
        Transform near = Arena.Scene<Transform>("Near", new Vector3(0, 0, 80), "Target");
        Arena.Scene<Transform>("TooNear", new Vector3(0, 0, 99), "Target");
        BehaviorTree attack = Tree(enemy.gameObject, new TankAttack { useTags = true, targetTag = "Target", minimalAttackDistance = 100, maximalAttackDistance = 10000 });
        EngineLoop.Frame();
        AimedAt(Arena.Flying<StraightShell>().Single(), near.position + Vector3.up);
        // Disabling the attack tree stops it firing, so the shells checked later come only from
        // the tasks that follow.
        attack.enabled = false;

        BehaviorTree aim = Brain(enemy, new TankLockOnTarget { Target = Player.gameObject, AllGuns = true });
        EngineLoop.Frames(2);
        // The lock-on task reports Running while the guns turn and Success once they face the
        // player. The 180-degree yaw is compared after rounding to whole degrees.
        Assert.Equal(TaskStatus.Running, aim.ExecutionStatus);
        EngineLoop.Frames(60);
        Assert.Equal(TaskStatus.Success, aim.ExecutionStatus);
        Assert.Equal(180f, enemy.Fireables[0].Guns[0].transform.eulerAngles.y, 0);

        BehaviorTree fire = Brain(enemy, new TankFire { Target = Player.gameObject, SlotType = SlotType.MainGunsA1 });
        EngineLoop.Frames(2);
        Assert.Equal(TaskStatus.Success, fire.ExecutionStatus);
        // Unlike the attack tasks, TankFire aims at the target's own position, without the
        // one-unit lift.
        AimedAt(Arena.Flying<StraightShell>().Last(), Player.transform.position);

        fire.enabled = false;
        // A bare Fireable is put at index 0, ahead of the existing one, and an AllGuns fire must
        // still succeed and send a shell at the mark.
        enemy.Fireables.Insert(0, Arena.Child(enemy.gameObject, "Launcher").AddComponent<Fireable>());
        Transform mark = Arena.Scene<Transform>("Mark", new Vector3(30, 0, 60));
        EngineLoop.Frames(55);
        BehaviorTree all = Brain(enemy, new TankFire { Target = mark.gameObject, AllGuns = true });
        EngineLoop.Frames(2);
        Assert.Equal(TaskStatus.Success, all.ExecutionStatus);
        AimedAt(Arena.Flying<StraightShell>().Last(), mark.position);
    }

    [Fact]
    public void AttackTasksDropDestroyedCandidatesAndTheTankTakesOnlyItsBand()
    {
        Boot();
        Enemy enemy = Arena.Duel(Arena.Shell<StraightShell>("Flak"));
        Transform tooNear = Arena.Scene<Transform>("TooNear", new Vector3(2, 0, 102), "Target");
        Transform near = Arena.Scene<Transform>("Near", new Vector3(10, 0, 115), "Target");
        Transform far = Arena.Scene<Transform>("Far", new Vector3(30, 0, 170), "Target");
        BehaviorTree tank = Tree(enemy.gameObject, new TankAttack { useTags = true, targetTag = "Target", minimalAttackDistance = 100, maximalAttackDistance = 10000 });
        EngineLoop.Frame();
        AimedAt(Arena.Flying<StraightShell>().Last(), near.position + Vector3.up);
        // Destroying Near after the first shot must move the tank on to Far, the next candidate in
        // its band, while TooNear stays excluded.
        Object.Destroy(near.gameObject);
        EngineLoop.Frames(55);
        AimedAt(Arena.Flying<StraightShell>().Last(), far.position + Vector3.up);

        tank.enabled = false;
        // ShipAttack is built without a distance band and takes TooNear. Once that is destroyed,
        // it falls to Far, since Near is already gone.
        Tree(enemy.gameObject, new ShipAttack { useTags = true, targetTag = "Target" });
        EngineLoop.Frames(55);
        AimedAt(Arena.Flying<StraightShell>().Last(), tooNear.position + Vector3.up);
        Object.Destroy(tooNear.gameObject);
        EngineLoop.Frames(55);
        AimedAt(Arena.Flying<StraightShell>().Last(), far.position + Vector3.up);
    }

    [Fact]
    public void FollowFleeAndCircleAttackSteerTheNavAgent()
    {
        Boot();
        GameObject target = new GameObject("Target");
        NavMeshAgent follower = Agent("Follower", new Vector3(0, 0, -50), new Follow { target = target, stopDistance = 5 });
        NavMeshAgent fleer = Agent("Fleer", new Vector3(0, 0, 10), new Flee { target = target });
        NavMeshAgent circler = Agent("Circler", new Vector3(0, 0, 50), new CircleAttack { target = target, CircleRadius = 30 });
        // 250 frames let all three agents settle. The follower must end between 4 and 5 units from
        // the target at the origin, just inside its stopDistance of 5.
        EngineLoop.Frames(250);

        Assert.InRange(follower.transform.position.magnitude, 4, 5);
        Assert.True(follower.isStopped);
        Assert.Equal(TaskStatus.Success, fleer.GetComponent<BehaviorTree>().ExecutionStatus);
        Assert.True(fleer.transform.position.z > 20);
        Assert.InRange(circler.transform.position.magnitude, 20, 35);
        Vector3 onCircle = circler.destination;
        // Waits up to 300 frames for the circler to choose a new point. That point must lie 30
        // units from the target, to two decimals.
        for (int i = 0; i < 300 && circler.destination == onCircle; i++) EngineLoop.Frame();
        Assert.NotEqual(onCircle, circler.destination);
        Assert.Equal(30f, circler.destination.magnitude, 2);

        // Moving the target checks that Follow re-steers to the target's new position instead of
        // keeping its first destination.
        target.transform.position = new Vector3(20, 0, 0);
        EngineLoop.Frames(150);
        Assert.InRange((follower.transform.position - target.transform.position).magnitude, 4, 5);
    }

    [Fact]
    public void CircleAttackRunsWithoutHealthAndOnIntervalPicksOnePointAnInterval()
    {
        Boot();
        GameObject target = new GameObject("Target");
        GameObject bare = new GameObject("Bare");
        bare.transform.position = new Vector3(0, 0, 50);
        NavMeshAgent circler = bare.AddComponent<NavMeshAgent>();
        Tree(bare, new CircleAttack { target = target, CircleRadius = 30, CircleOnInterval = true, Interval = 1 });
        EngineLoop.Frame();
        // One frame is enough for the first point, which lies 30 units from the target at the
        // origin.
        Assert.Equal(30f, circler.destination.magnitude, 2);

        int points = 0;
        Vector3 last = circler.destination;
        for (int i = 0; i < 200; i++)
        {
            // The target moves 6 units every 10 frames, 20 times in all, yet only 3 new
            // destinations are expected. So with CircleOnInterval a point is taken once per
            // Interval, not on each move of the target.
            if (i % 10 == 5) target.transform.position += new Vector3(6, 0, 0);
            EngineLoop.Frame();
            if (circler.destination != last) points++;
            last = circler.destination;
        }
        Assert.Equal(3, points);
    }

    [Fact]
    public void FollowWithinBoundsFollowsItsTargetAndTheAttackerWhileThereIsOne()
    {
        Boot();
        GameObject goal = new GameObject("Goal");
        goal.transform.position = new Vector3(0, 0, 60);
        GameObject attacker = new GameObject("Attacker");
        attacker.transform.position = new Vector3(-60, 0, 0);
        FollowWithinBounds follow = new FollowWithinBounds { target = goal, stopDistance = 5, MoveRadius = 1000, TargetInSight = true };
        NavMeshAgent agent = Agent("Follower", Vector3.zero, follow);
        EngineLoop.Frames(350);
        Assert.True((agent.transform.position - goal.transform.position).magnitude < 6);

        // Giving Target2 the attacker makes the agent chase it, and clearing it sends the agent
        // back to the goal.
        follow.Target2.Value = attacker;
        EngineLoop.Frames(500);
        Assert.True((agent.transform.position - attacker.transform.position).magnitude < 6);
        follow.Target2.Value = null;
        EngineLoop.Frames(500);
        Assert.True((agent.transform.position - goal.transform.position).magnitude < 6);
    }

    [Fact]
    public void MoveToFightPositionFailsWithNoPositionsAndGoesToOneOnItsNextRun()
    {
        Boot();
        GlobalVariables.Instance.SetVariable("FightPositions", new SharedTransformList());
        NavMeshAgent agent = Agent("Fighter", Vector3.zero, new MoveToFightPosition { GetPositionFromGlobalVariables = true, GlobalVariableName = "FightPositions" });
        BehaviorTree tree = agent.GetComponent<BehaviorTree>();
        EngineLoop.Frames(2);
        // The global list is empty, so the first run must fail rather than wait.
        Assert.Equal(TaskStatus.Failure, tree.ExecutionStatus);

        Transform post = new GameObject("Post").transform;
        post.position = new Vector3(20, 0, 0);
        ((List<Transform>)GlobalVariables.Instance.GetVariable("FightPositions").GetValue()).Add(post);
        // Disabling and re-enabling restarts the tree, giving MoveToFightPosition a fresh run that
        // sees the post.
        tree.enabled = false;
        tree.enabled = true;
        EngineLoop.Frames(400);
        Assert.Equal(TaskStatus.Success, tree.ExecutionStatus);
        Assert.True((agent.transform.position - post.position).magnitude < 3);
    }

    [Fact]
    public void GotAttackedReportsTheAttackerForItsSearchTimeAfterEachHit()
    {
        Boot();
        // Runs the finished tree once more from where its task stands.
        System.Func<BehaviorTree, TaskStatus> Tick = tree =>
        {
            tree.enabled = false;
            tree.enabled = true;
            EngineLoop.Frame();
            return tree.ExecutionStatus;
        };
        // Both settings of ResetReturnedObject must give the same sequence of statuses.
        foreach (bool reset in new[] { true, false })
        {
            GameObject ship = new GameObject("Ship");
            Health health = ship.AddComponent<Health>();
            Transform attacker = new GameObject("Attacker").transform;
            GotAttacked attacked = new GotAttacked { searchTime = 1, ResetReturnedObject = reset };
            BehaviorTree brain = Tree(ship, attacked);
            EngineLoop.Frame();
            Assert.Equal(TaskStatus.Failure, brain.ExecutionStatus);

            // lastAttacker is set before TakeDamage so the hit has an attacker to report. Success
            // repeats within searchTime 1, and after 60 frames the task fails again.
            health.lastAttacker = attacker;
            health.TakeDamage(20);
            Assert.Equal(TaskStatus.Success, Tick(brain));
            Assert.Equal(TaskStatus.Success, Tick(brain));
            Assert.Same(attacker.gameObject, attacked.returnedObject.Value);
            EngineLoop.Frames(60);
            Assert.Equal(TaskStatus.Failure, Tick(brain));

            // Recovering health does not count as a hit, but a fresh 10 damage starts the
            // reporting again.
            health.RecoverHealth(20);
            Assert.Equal(TaskStatus.Failure, Tick(brain));
            health.TakeDamage(10);
            Assert.Equal(TaskStatus.Success, Tick(brain));
            Assert.Equal(TaskStatus.Success, Tick(brain));
        }
    }

    [Fact]
    public void SetAIGivesDefendersTheirTreeAndTheConvoyLeavesOnceTheyHoldTheirPosts()
    {
        Boot();
        Arena.Scene<GameManager>("GameManager");
        Arena.Scene<Transform>("Player", new Vector3(0, 0, -100), "Player");
        // Five ExternalBehaviorTrees let the list be indexed by AIType. Only ConvoyDefence gets a
        // root task, with Player and Convoy declared as its variables.
        List<ExternalBehaviorTree> ai = Enumerable.Range(0, 5).Select(i => ScriptableObject.CreateInstance<ExternalBehaviorTree>()).ToList();
        ai[(int)AIType.ConvoyDefence].RootTask = new ConvoyDefence { target = new SharedGameObject { Name = "Player" }, ConvoyToBeDefended = new SharedGameObject { Name = "Convoy" }, Agents = new SharedGameObjectList { Name = "Agents" } };
        ai[(int)AIType.ConvoyDefence].SetVariable("Player", new SharedGameObject());
        ai[(int)AIType.ConvoyDefence].SetVariable("Convoy", new SharedGameObject());
        GameObject convoy = new GameObject("Convoy");
        GameObject[] route = { new GameObject("A"), new GameObject("B") };
        route[0].transform.position = new Vector3(0, 0, 50);
        route[1].transform.position = new Vector3(50, 0, 50);
        convoy.AddComponent<NavMeshAgent>();
        // The convoy follows route A then B. Its DefendPositions uses the name DefencivePositions,
        // matching the variable registered on the tree in the next line.
        BehaviorTree tree = Tree(convoy, new ConvoyDestination { target = route[0], RouteToTarget = route.ToList(), useRouteToTarget = true, IsAlone = false, DefendPositions = new SharedGameObjectList { Name = "DefencivePositions" } });
        tree.SetVariable("DefencivePositions", new SharedGameObjectList());
        SetAI[] defenders = new SetAI[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject go = new GameObject("Defender");
            // Each defender is configured while inactive and then activated, so SetAI sees its
            // aiType, AI list and convoy when it enables.
            go.SetActive(false);
            go.transform.position = new Vector3(-40 + 40 * i, 0, -40);
            go.AddComponent<NavMeshAgent>();
            go.AddComponent<BehaviorTree>();
            defenders[i] = go.AddComponent<SetAI>();
            defenders[i].aiType = AIType.ConvoyDefence;
            defenders[i].AI = ai;
            defenders[i].ConvoyToDefend = convoy;
            go.SetActive(true);
        }
        EngineLoop.Frames(150);
        // After 150 frames, SetAI must have appended the AI type to the name, handed the convoy to
        // the tree, and listed all three defenders in Agents in order. The convoy must still be at
        // the origin at this point.
        Assert.Equal("Defender ConvoyDefence", defenders[0].name);
        Assert.Same(convoy, defenders[0].GetComponent<BehaviorTree>().GetVariable("Convoy").GetValue());
        Assert.Equal(defenders.Select(d => d.gameObject), Global("Agents"));
        Assert.Equal(Vector3.zero, convoy.transform.position);

        // 900 more frames let the convoy reach B to within 8 units, with every defender staying
        // within 15 units of it.
        EngineLoop.Frames(900);
        Assert.True((route[1].transform.position - convoy.transform.position).magnitude < 8);
        Assert.All(defenders, d => Assert.True((d.transform.position - convoy.transform.position).magnitude < 15));

        // Disabling a defender's tree must drop it from Agents at once, without running a frame.
        defenders[0].GetComponent<BehaviorTree>().enabled = false;
        Assert.DoesNotContain(defenders[0].gameObject, Global("Agents"));
    }

    [Fact]
    public void TankAIDrivesAlongItsAgentsPathAndBacksOffWhileBlockedAhead()
    {
        Boot();
        Arena.Build();
        GameObject go = new GameObject("Tank");
        // All parts are attached while the object is inactive, so EnemyTankAI finds its navigator
        // and collision boxes when it enables.
        go.SetActive(false);
        go.transform.position = new Vector3(0, 0, 100);
        go.AddComponent<VehicleController>();
        go.AddComponent<BehaviorEventListener>();
        go.AddComponent<EnemyHealth>().ExplosionParticlePrefab = Arena.Explosion;
        EnemyTankAI tank = go.AddComponent<EnemyTankAI>();
        tank.Navigator = Arena.Child(go, "Agent").AddComponent<NavMeshAgent>();
        tank.FrontCollision = Arena.Child(go, "Front").AddComponent<BoxCollisionEvents>();
        tank.BackCollision = Arena.Child(go, "Back").AddComponent<BoxCollisionEvents>();
        Arena.EnemyTank(nameof(TankType.Tank0));
        go.SetActive(true);
        EngineLoop.Frames(2);
        Assert.Equal(1, tank.Navigator.avoidancePriority);

        // The destination lies ahead and to the right of a tank facing +z, so the first frame must
        // give a steer above 0.5 and full throttle.
        tank.Navigator.SetDestination(new Vector3(40, 0, 140));
        EngineLoop.Frame();
        VehicleController car = tank.VehicleController;
        Assert.True(car.steerInput > 0.5f);
        Assert.Equal(1f, car.throttleInput);
        EngineLoop.Frames(100);
        Assert.True((tank.transform.position - new Vector3(40, 0, 140)).magnitude < 45);

        tank.Navigator.SetDestination(tank.transform.position + tank.transform.forward * 500);
        BoxCollider wall = Arena.Scene<BoxCollider>("Wall");
        // A wall in the front trigger makes the tank reverse. After the wall leaves, reversing
        // must last beyond 45 frames and end within 55.
        tank.FrontCollision.SendMessage("OnTriggerEnter", wall);
        EngineLoop.Frame();
        Assert.True(car.throttleInput < 0);
        tank.FrontCollision.SendMessage("OnTriggerExit", wall);
        EngineLoop.Frames(45);
        Assert.True(car.throttleInput < 0);
        EngineLoop.Frames(10);
        Assert.True(car.throttleInput >= 0);

        // A brief touch, then a contact that stays for 30 frames, must keep the tank reversing
        // while the wall remains.
        tank.FrontCollision.SendMessage("OnTriggerEnter", wall);
        tank.FrontCollision.SendMessage("OnTriggerExit", wall);
        EngineLoop.Frames(30);
        tank.FrontCollision.SendMessage("OnTriggerEnter", wall);
        EngineLoop.Frames(30);
        Assert.True(car.throttleInput < 0);
    }

    [Fact]
    public void MechEnemyWalkingBackwardTurnsItsLegsTheShortWay()
    {
        Boot();
        Arena.Build();
        Arena.EnemyTank(nameof(TankType.Tank0));
        GameObject go = new GameObject("Mech");
        go.SetActive(false);
        go.AddComponent<BehaviorEventListener>();
        go.AddComponent<EnemyHealth>().ExplosionParticlePrefab = Arena.Explosion;
        NavMeshAgent legs = go.AddComponent<NavMeshAgent>();
        // With updateRotation off, the agent does not turn the transform itself; the test checks
        // the turn applied to the model child instead.
        legs.updateRotation = false;
        EnemyMechAI mech = go.AddComponent<EnemyMechAI>();
        mech.Navigator = legs;
        mech.SpawnParent = Arena.Child(go, "Model").transform;
        go.SetActive(true);
        EngineLoop.Frames(2);

        // A point at 120 degrees lies behind the mech, so it walks backward. The model turns 120 −
        // 180 = −60, and Movement drops below −0.9. The mirror case gives −120 + 180 = 60.
        legs.SetDestination(Quaternion.Euler(0, 120, 0) * Vector3.forward * 100);
        EngineLoop.Frames(150);
        Assert.Equal(-60f, Mathf.DeltaAngle(0, mech.SpawnParent.localEulerAngles.y), 0);
        Assert.True(mech.Animator.GetFloat("Movement") < -0.9f);

        legs.SetDestination(mech.transform.position + Quaternion.Euler(0, -120, 0) * Vector3.forward * 100);
        EngineLoop.Frames(150);
        Assert.Equal(60f, Mathf.DeltaAngle(0, mech.SpawnParent.localEulerAngles.y), 0);
    }

    [Fact]
    public void GroundDefencesFireAtWhatEntersTheirRange()
    {
        Boot();
        Arena.Build();
        Arena.Player();
        Arena.EnemyTank(default(GroundType).ToString());
        // An AntiTankGun entry reusing the PlayerShip gun prefab is added, so a lookup by that ID
        // finds a prefab.
        Database.Instance.Guns.Add(new Database.Gun { ID = "AntiTankGun", Prefab = Database.Instance.GetGun("PlayerShip").Prefab });
        GameObject site = new GameObject("Bunker");
        site.SetActive(false);
        site.transform.position = new Vector3(0, 0, 100);
        site.AddComponent<EnemyHealth>().ExplosionParticlePrefab = Arena.Explosion;
        site.AddComponent<GroundEnemy>();
        site.SetActive(true);
        EngineLoop.Frames(3);
        Assert.Contains(site, Global("Enemy"));
        EnemyDetection eyes = site.GetComponentInChildren<EnemyDetection>();
        Assert.Equal(200f, eyes.GetComponent<SphereCollider>().radius);

        // A rock entering range draws no fire and the player draws exactly one shot. After the
        // player leaves, 100 frames pass without a new shell.
        eyes.OnTriggerEnter(Arena.Scene<BoxCollider>("Rock"));
        eyes.OnTriggerEnter(Player.GetComponentInChildren<Collider>());
        EngineLoop.Frame();
        AimedAt(Arena.Flying<StraightShell>().Single(), Player.transform.position + Vector3.up);
        eyes.OnTriggerExit(Player.GetComponentInChildren<Collider>());
        EngineLoop.Frames(100);
        Assert.Single(Arena.Flying<StraightShell>());
    }

    [Fact]
    public void AircraftTasksClimbOrThrottleAsTheDifficultySelectorPicks()
    {
        Boot();
        Transform target = new GameObject("Target").transform;
        target.position = new Vector3(0, 0, 1000);
        System.Func<string, AirCraftController> craft = name =>
        {
            AirCraftController c = Arena.Scene<AirCraftController>(name);
            // DifficultySelector reads DifficultyLevel. Level 0 must make the craft climb, and
            // level 2 must throttle toward the target.
            Tree(c.gameObject, new DifficultySelector { gameDifficulty = new SharedInt { Name = "DifficultyLevel" }, Children = { new TurnUp(), new ReleaseTurn(), new Throttle { Target = target, DistanceToDeAccelerate = 50 } } });
            return c;
        };
        AirCraftController climber = craft("Climber");
        EventManager.SetDifficulty(0);
        EngineLoop.Frames(100);
        Assert.True(climber.transform.position.y > 20);
        Assert.Equal(TaskStatus.Success, climber.GetComponent<BehaviorTree>().ExecutionStatus);

        AirCraftController racer = craft("Racer");
        EventManager.SetDifficulty(2);
        EngineLoop.Frames(110);
        // The racer ends at exactly speed 60 and stays at height 0, so throttling changes only its
        // speed.
        Assert.Equal(60f, racer.Speed);
        Assert.Equal(0f, racer.transform.position.y);
    }

    [Fact]
    public void PooledEffectsPlayWhereAskedAndGoBackToThePoolWhenSpent()
    {
        Boot();
        GameObject spark = Arena.Prefab("Spark", typeof(ParticleSystem), typeof(PoolableEffect));
        ParticleSystem.MainModule main = spark.GetComponent<ParticleSystem>().main;
        // Looping is off so each spark finishes and can return to the pool.
        main.loop = false;
        Arena.Asset(spark);
        GameObject car = new GameObject("Car");
        // The car stays inactive while its private fields are set, so the handler fills its pool,
        // with capacity 1, only after it is configured.
        car.SetActive(false);
        QueuePool pool = Arena.Child(car, "Pool").AddComponent<QueuePool>();
        PoolableEffectHandler hits = Arena.Child(car, "Hits").AddComponent<PoolableEffectHandler>();
        Field(hits, "_pool", pool);
        Field(hits, "_prefab", spark.GetComponent<PoolableEffect>());
        Field(hits, "_capacity", 1);
        Field(hits, "_resizable", true);
        CarEffects effects = car.AddComponent<CarEffects>();
        Field(effects, "_collisionHit", hits);
        car.SetActive(true);
        Assert.Equal(1, pool.Count);

        effects.Play(CarEffects.EffectType.CollisionHit, new Vector3(1, 2, 3));
        EngineLoop.Frames(250);
        // 250 frames on, the first spark is still alive. Because the handler is resizable, the
        // second Play grows the pool to two live effects.
        effects.Play(CarEffects.EffectType.CollisionHit, Vector3.zero);
        EngineLoop.Frame();
        Assert.Equal(2, effects.GetCountAlive(CarEffects.EffectType.CollisionHit));
        Assert.Equal(2, pool.AliveCount);
        Assert.Contains(Object.FindObjectsOfType<PoolableEffect>(), e => e.transform.position == new Vector3(1, 2, 3));
        Assert.False(effects.IsPlaying(CarEffects.EffectType.CollisionLooping));

        // After 300 frames the first spark has finished and returned, leaving one alive; 250 more
        // frames return the second.
        EngineLoop.Frames(300);
        Assert.Equal(1, pool.AliveCount);
        Assert.True(effects.IsPlaying(CarEffects.EffectType.CollisionHit));
        EngineLoop.Frames(250);
        Assert.Equal(0, pool.AliveCount);
        Assert.False(effects.IsPlaying(CarEffects.EffectType.CollisionHit));
        effects.Play(CarEffects.EffectType.CollisionHit);
        // Playing again reuses one of the two pooled effects instead of growing the pool past 2.
        Assert.Equal(2, pool.Count);
    }

    [Fact]
    public void SpawnManagerRecyclesShipsThroughTheShipsPool()
    {
        Boot();
        Arena.Scene<SpawnPool>("Ships");
        Arena.Scene<SpawnManager>("SpawnManager");
        GameObject hull = Arena.Asset(Arena.Prefab("Hull"));

        GameObject ship = EventManager.RequestEnemy(hull);
        // Recycling deactivates the ship, and the next request for the same prefab must return
        // that very instance, active again.
        EventManager.ShipRecycle(ship.transform);
        Assert.False(ship.activeSelf);
        Assert.Same(ship, EventManager.RequestEnemy(hull));
        Assert.True(ship.activeSelf);
    }

    [Fact]
    public void WaterTakesItsLightDirectionFromTheLightSource()
    {
        Boot();
        Transform sun = new GameObject("Sun").transform;
        sun.rotation = Quaternion.Euler(50, 30, 0);
        WaterLichtSource water = Arena.Scene<WaterLichtSource>("Water");
        water.LichtSource = sun;
        water.WaterMaterial = new Material((Shader)null);
        EngineLoop.Frame();
        // After one frame, the sun's forward must sit in _WorldLightDir as a Vector4 with w set to
        // 0.
        Assert.Equal((Vector4)sun.forward, water.WaterMaterial.GetVector("_WorldLightDir"));
    }
}
