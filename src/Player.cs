/*
 * Moves one unit on a 2D field and settles its collisions, running as a player-steered unit, a
 * wandering AI unit, or a monster, depending on m_Monster and m_MyUnit. Update branches first on
 * m_Monster: type 1 stays put and toggles a fire effect, types 2 and 3 run AIMoveEvent, and every
 * nonzero type returns early; otherwise m_MyUnit chooses between GameManager's shared movement
 * values and AIMoveEvent. The heading is kept in radians in m_CurrAngle and eased each frame
 * toward m_DistAngle, which SetDestAngle sets, before it becomes a direction vector. Trigger and
 * collision handlers check layers to decide whether this unit eats, is removed through
 * GameManager, or bounces. The Init methods reset stats, targets, life and animation.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Direction AIMoveEvent moves along; it is rebuilt from m_CurrAngle every AI step and reversed
    /// or recomputed on wall contacts.
    /// </summary>
    Vector3 m_MoveDirection = Vector3.right;
    Vector3 m_MoveUpdate = Vector3.right;
    public bool m_BoostMode = false;
    /// <summary>
    /// Absolute Time.time deadline set by SetBoostMode and checked in Update.
    /// </summary>
    private float m_BoostTime;
    public Color m_BodyColor = Color.gray;
    /// <summary>
    /// When non-empty, RemoveUnit tints its hit effect with random picks from this list instead of
    /// m_BodyColor.
    /// </summary>
    public Color[] m_ColorList;
    public GameObject m_SpineSfx;
    public SkeletonAnimation m_SpineSfxAnimation;
    public SkeletonAnimation m_SpineAnimation;
    /// <summary>
    /// Used only by the player's own unit in game modes 2 and 3, to track a nearby unit whose
    /// animation is switched with its own.
    /// </summary>
    Player m_TargetUnit;
    Player m_TargetMobUnit;
    /// <summary>
    /// Mirrors whether the chase target below is set.
    /// </summary>
    public bool UnitTarbet = false;
    /// <summary>
    /// Setting the same target again returns early, so GameManager.SetTargetUser and the animation
    /// change fire only when the target actually changes.
    /// </summary>
    public Player m_TargetMob
    {
        set
        {
            if (m_TargetMobUnit == value)
                return;

            if (value != null)
            {
                GameManager.Inst().SetTargetUser(true);
                m_TargetMobUnit = value;
                UnitTarbet = true;
            }
            else
            {
                UnitTarbet = false;
                m_TargetMobUnit = value;
                GameManager.Inst().SetTargetUser(false);
            }

            // The animation follows the new target: Idle when cleared, "eating" for monster type
            // 3, "eat" for any other type.
            if (m_SpineAnimation != null)
            {
                if (value == null)
                    m_SpineAnimation.state.SetAnimation(0, "Idle", true);
                else if (m_Monster == 3)
                    m_SpineAnimation.state.SetAnimation(0, "eating", true);
                else
                    m_SpineAnimation.state.SetAnimation(0, "eat", true);

                m_TransMesh = m_SpineTrans;
            }
        }

        get
        {
            return m_TargetMobUnit;
        }
    }
    public Transform m_Trans;
    public Transform m_TransMesh;
    public TrailRenderer m_Trail;
    public float m_LinkPoint;
    public int m_EatPoint;

    bool m_MeshFlip = false;
    public bool m_Life = true;
    List<Material> m_MatRender;
    public float m_Speed = 3;
    public float m_Size = 3;
    public int m_UnitType = 1;   //캐릭터 이변호 
    /// <summary>
    /// Current heading in radians; m_DistAngle is the heading it eases toward. Rotation is derived
    /// as angle / PI * 180, so PI/2 becomes 90 degrees.
    /// </summary>
    float m_CurrAngle = 0;
    float m_DistAngle = 0;
    /// <summary>
    /// Time.time before which AIMoveEvent keeps its heading instead of picking a new random one;
    /// the wall handlers push it forward to hold a bounce.
    /// </summary>
    float m_AIMoveEventTime;
    private bool m_UserEscape = false;
    private bool m_UserChase = false;
    public bool m_MyUnit = true;

    /// <summary>
    /// m_FindDist is the search range passed to GameManager's finders; m_ViewDist is the extra
    /// margin past both units' sizes before a chased target is dropped.
    /// </summary>
    float m_FindDist = 3.2f;
    float m_ViewDist = 3.5f;

    void Awake()
    {
        // GetPos and GetTrans also fill this lazily, so calls that arrive before Awake still work.
        m_Trans = transform;
        m_MoveDirection = Vector3.right;
    }

    // Use this for initialization
    void Start()
    {
        m_MatRender = new List<Material>();
        // Random hue from 0.01 to 1, saturation fixed at 0.6 and lightness at 0.35, turned into
        // RGB by FN.HSLToRGB; alpha is forced to 1.
        Vector3 color = FN.HSLToRGB(new Vector3(Random.RandomRange(0.01f, 1.0f), Random.RandomRange(0.6f, 0.6f), 0.35f));
        m_BodyColor.r = color.x;
        m_BodyColor.g = color.y;
        m_BodyColor.b = color.z;
        m_BodyColor.a = 1.0f;

        // Materials are copied only when there is a trail; each renderer gets its own copies
        // tinted gray, so tint changes don't reach the shared originals, and every copy is kept in
        // m_MatRender.
        if (m_Trail != null)
        {
            MeshRenderer[] renderers = gameObject.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < renderers.Length; ++i)
            {
                Material[] mat = new Material[renderers[i].materials.Length];
                for (int j = 0; j < renderers[i].materials.Length; ++j)
                {
                    mat[j] = new Material(renderers[i].materials[j]);
                    mat[j].SetColor("_TintColor", Color.gray);
                    m_MatRender.Add(mat[j]);
                }
                renderers[i].materials = mat;
            }
            m_Trail.startColor = m_BodyColor;
        }


    }


    /// <summary>
    /// Acts only on a change, so calling it again with the same flag doesn't restart the animation;
    /// ChaseMode below works the same way.
    /// </summary>
    public void EscapeMode(bool _mode)
    {
        if (m_UserEscape == _mode)
            return;
        m_UserEscape = _mode;
        if (m_SpineAnimation != null)
        {
            if (m_UserEscape == true)
                m_SpineAnimation.state.SetAnimation(0, "Runing", true);
            else
                m_SpineAnimation.state.SetAnimation(0, "Idle", true);
        }

    }

    public void ChaseMode(bool _mode)
    {
        if (m_UserChase == _mode)
            return;
        m_UserChase = _mode;
        if (m_SpineAnimation != null)
        {
            if (m_UserChase == true)
                m_SpineAnimation.state.SetAnimation(0, "Runing", true);
            else
                m_SpineAnimation.state.SetAnimation(0, "Idle", true);
        }
    }

    /// <summary>
    /// Example: a call at time 10 with 3 gives a deadline of 13; the scale stays 2.8 until the
    /// first Update after 13 sets it back to 1.
    /// </summary>
    public void SetBoostMode(float _boosttime)
    {
        m_BoostMode = true;
        m_BoostTime = Time.time + _boosttime;
        m_Trans.localScale = new Vector3(2.8f, 2.8f, 2.8f);
    }

    /// <summary>
    /// Plays "eating" once, then queues a looping Idle. m_SpineAnimation must be set.
    /// </summary>
    public void Eating()
    {
        m_SpineAnimation.state.SetAnimation(0, "eating", false);
        m_SpineAnimation.state.AddAnimation(0, "Idle", true, 0f);
        m_TargetUnit = null;
    }

    /// <summary>
    /// Flips the skeleton when the z rotation is strictly between 90 and 270 degrees, so a unit
    /// heading left stays upright; z = 180 flips, z = 90 doesn't. The skeleton is written only when
    /// the flip state changes.
    /// </summary>
    void CheckFlip()
    {
        bool newFlip = false;
        if (m_Trans.eulerAngles.z > 90)
        {
            if (m_Trans.eulerAngles.z < 270)
                newFlip = true;
        }

        if (m_MeshFlip != newFlip)
        {
            if (newFlip)
            {
                m_SpineAnimation.skeleton.flipY = true;
            }
            else
            {
                m_SpineAnimation.skeleton.flipY = false;
            }
            m_MeshFlip = newFlip;
        }
    }

    /// <summary>
    /// Stores the target, then shifts it by 2 * PI when it is more than PI from the current angle,
    /// so the easing turns the short way. Example: current 3.0, target -3.0 gives dist -6.0, so the
    /// target becomes about 3.28 and the turn is 0.28 rad, not 6.0.
    /// </summary>
    void SetDestAngle(float angle)
    {
        if (m_CurrAngle > FN.PI_2)
            m_CurrAngle -= FN.PI_2;
        if (m_CurrAngle < -FN.PI_2)
            m_CurrAngle += FN.PI_2;

        m_DistAngle = angle;
        float dist = m_DistAngle - m_CurrAngle;
        if (dist > Mathf.PI)
        {
            m_DistAngle -= Mathf.PI * 2;
        }
        if (dist < -Mathf.PI)
        {
            m_DistAngle += Mathf.PI * 2;
        }
    }

    private void AIMoveEvent()
    {
        // When GameManager.IsMSGEvent returns false for this position, the whole step is skipped:
        // no movement, turning or retargeting.
        if (GameManager.Inst().IsMSGEvent(m_Trans.localPosition) == false)
            return;

        // Moves along the direction from the previous step; this step's turn applies next frame.
        m_Trans.localPosition += (m_MoveDirection * Time.deltaTime * m_Speed);
        m_Trans.eulerAngles = new Vector3(0, 0, (m_CurrAngle / Mathf.PI) * 180);
        CheckFlip();

        // Type 3 with no target tries FindUnitTarget, then FindUnit, then FindMonster. Each
        // assignment goes through the m_TargetMob setter, which also tells GameManager and changes
        // the animation. Once it locks on, it aims straight at the target at 1.8 times
        // MONSTER_SPEED.
        if (m_Monster == 3)
        {
            if (m_TargetMob == null)
            {
                m_TargetMob = GameManager.Inst().FindUnitTarget(GetPos(), m_Size, m_FindDist);
                if (m_TargetMob == null)
                {
                    m_TargetMob = GameManager.Inst().FindUnit(GetPos(), m_Size, m_FindDist);
                }
                if (m_TargetMob == null)
                {
                    m_TargetMob = GameManager.Inst().FindMonster(GetPos(), m_Size, m_FindDist);
                }

                if (m_TargetMob != null)
                {
                    Vector3 distpos = (m_TargetMob.GetPos() - GetPos());
                    float angle = Mathf.Atan2(distpos.y, distpos.x);
                    SetDestAngle(angle);
                    m_Speed = GameManager.MONSTER_SPEED * 1.8f;
                }
            }
            else
            {
                Vector3 destpos = m_TargetMob.GetPos();
                Vector3 myPos = GetPos();

                float currdist = Vector3.Distance(destpos, myPos);
                // Example: target size 3, own size 3 and m_ViewDist 3.5 give 9.5; beyond that, or
                // once the target's m_Life is false, the chase breaks.
                float limitdist = m_TargetMob.m_Size + m_Size + m_ViewDist;
                if (currdist > limitdist
                     || m_TargetMob.m_Life == false)
                {
                    // After a broken chase only FindUnitTarget is retried; if it finds nothing,
                    // speed drops to 1.6 times and the heading gets a random jitter.
                    m_TargetMob = GameManager.Inst().FindUnitTarget(GetPos(), m_Size, m_FindDist);
                    if (m_TargetMob == null)
                    {
                        m_Speed = GameManager.MONSTER_SPEED * 1.6f;
                        float diffangle = (45f * FN.PI_2) / 360f;
                        SetDestAngle(m_CurrAngle + Random.RandomRange(-diffangle, diffangle));
                    }
                }
                else
                {
                    // While the target stays in range, the unit re-aims at it every frame.
                    Vector3 distpos = (m_TargetMob.GetPos() - GetPos());
                    float angle = Mathf.Atan2(distpos.y, distpos.x);
                    SetDestAngle(angle);
                }
            }

        }
        else if (m_Monster == 2)
        {
            // Type 2 follows the same pattern but searches only with FindUnitTarget, chases at 1.6
            // times and wanders at base speed.
            if (m_TargetMob == null)
            {
                m_TargetMob = GameManager.Inst().FindUnitTarget(GetPos(), m_Size, m_FindDist);
                if (m_TargetMob != null)
                {
                    Vector3 distpos = (m_TargetMob.GetPos() - GetPos());
                    float angle = Mathf.Atan2(distpos.y, distpos.x);
                    SetDestAngle(angle);
                    m_Speed = GameManager.MONSTER_SPEED * 1.6f;
                }
            }
            else
            {
                Vector3 destpos = m_TargetMob.GetPos();
                Vector3 myPos = GetPos();

                float currdist = Vector3.Distance(destpos, myPos);
                float limitdist = m_TargetMob.m_Size + m_Size + m_ViewDist;
                if (currdist > limitdist
                     || m_TargetMob.m_Life == false)
                {
                    m_TargetMob = GameManager.Inst().FindUnitTarget(GetPos(), m_Size, m_FindDist);
                    if (m_TargetMob == null)
                    {
                        m_Speed = GameManager.MONSTER_SPEED * 1.0f;
                        float diffangle = (45f * FN.PI_2) / 360f;
                        SetDestAngle(m_CurrAngle + Random.RandomRange(-diffangle, diffangle));
                    }

                }
                else
                {
                    Vector3 distpos = (m_TargetMob.GetPos() - GetPos());
                    float angle = Mathf.Atan2(distpos.y, distpos.x);
                    SetDestAngle(angle);
                }
            }

        }
        else if (m_Monster != 0)
        {
            m_Speed = GameManager.MONSTER_SPEED;
        }


        // The easing factor is deltaTime * 5, capped at 1 so a frame of 0.2 s or longer snaps to
        // the target rather than overshooting; at 60 fps it is about 0.083, closing about 8% of
        // the gap per frame.
        float temp = Time.deltaTime * 5f;
        if (temp > 1f)
            temp = 1f;
        m_CurrAngle = Mathf.Lerp(m_CurrAngle, m_DistAngle, temp);
        m_MoveDirection = FN.GetAngle360ToDiraion(m_CurrAngle);

        // Nothing below runs until the retarget timer has run out.
        if (m_AIMoveEventTime > Time.time)
            return;

        if (m_CurrAngle > FN.PI_2)
            m_CurrAngle -= FN.PI_2;
        if (m_CurrAngle < -FN.PI_2)
            m_CurrAngle += FN.PI_2;

        // Monster types 2 and 3 don't wander while holding a target; type 3 jitters within a
        // narrower range (20 against 45 in the same expression).
        if (m_Monster == 3)
        {

            if (m_TargetMob != null)
                return;
            float diffangle =  (20f * FN.PI_2) / 360f;
            SetDestAngle(m_CurrAngle + Random.RandomRange(-diffangle, diffangle));
        }
        else if (m_Monster == 2)
        {

            if (m_TargetMob != null)
                return;
            //45도 
            float diffangle = (45f * FN.PI_2) / 360f;
            SetDestAngle(m_CurrAngle + Random.RandomRange(-diffangle, diffangle));
        }
        else
        {
            // The int overload of RandomRange gives -10 to 9; if both come out 0, Atan2 returns 0.
            float destx = Random.RandomRange(-10, 10);
            float desty = Random.RandomRange(-10, 10);
            float angle = Mathf.Atan2(desty, destx);
            SetDestAngle(angle);
        }

        // The next random retarget comes 0.1 to 1.5 seconds later.
        m_AIMoveEventTime = Time.time + Random.RandomRange(0.1f, 1.5f);
    }




    // Update is called once per frame
    void Update()
    {

        // Monster types return before the player path and the boost expiry below.
        if (m_Monster != 0)
        {
            if (m_Monster == 1)
            {
                // Type 1 doesn't move. Its fire effect and animation switch only on a change,
                // detected through m_SpineSfx.active, while the sound object is set every frame.
                Player target = GameManager.Inst().FindUnitTarget(GetPos(), m_Size * 0.5f, 3.0f);
                if (target == null)
                {
                    if (m_SpineSfx.active == true)
                    {
                        m_SpineSfx.SetActive(false);
                        m_SpineAnimation.state.SetAnimation(0, "Idle", true);
                    }
                    if (m_FireSound != null)
                        m_FireSound.SetActive(false);
                }
                else
                {
                    if (m_SpineSfx.active == false)
                    {
                        m_SpineSfx.SetActive(true);
                        m_SpineAnimation.state.SetAnimation(0, "fire", true);
                        m_SpineSfxAnimation.state.SetAnimation(0, "fire", true);
                    }
                    if (m_FireSound != null)
                        m_FireSound.SetActive(true);
                }
            }
            else if (m_Monster == 2
                     || m_Monster == 3)
                AIMoveEvent();

            return;
        }

        // The player's own unit takes its rotation and direction from the GameManager statics that
        // UIInputMove writes every frame, and moves at GameManager.m_MoveSpeed.
        if (m_MyUnit)
        {
            m_Trans.eulerAngles = GameManager.m_MyUnitMoveView;
			m_Trans.localPosition += (GameManager.m_MyUnitMoveDirection * Time.deltaTime * GameManager.m_MoveSpeed);
            CheckFlip();

            if (GameManager.m_GameMode == 2 || GameManager.m_GameMode == 3)
            {
                // When a new unit appears, both units switch to Runing; when it leaves, both
                // return to Idle. If a different unit is found while one is held, m_TargetUnit
                // keeps the first.
                Player taget = GameManager.Inst().FindUnit(GetPos(), m_Size * 0.5f, 2.0f);
                if (m_TargetUnit == null && taget != null)
                {
                    m_TargetUnit = taget;
                    m_TargetUnit.m_SpineAnimation.state.SetAnimation(0, "Runing", true);
                    m_SpineAnimation.state.SetAnimation(0, "Runing", true);
                }
                else if (m_TargetUnit != null && taget == null)
                {
                    m_TargetUnit.m_SpineAnimation.state.SetAnimation(0, "Idle", true);
                    m_TargetUnit = null;
                    m_SpineAnimation.state.SetAnimation(0, "Idle", true);
                }
            }

        }
        else
        {
            AIMoveEvent();
        }

        if (m_BoostMode && m_BoostTime < Time.time)
        {
            m_BoostMode = false;
            m_Trans.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }

    /// <summary>
    /// Positions returned here are localPosition, and the finders and distance checks in this class
    /// compare them as such.
    /// </summary>
    public Transform GetTrans()
    {
        if (m_Trans == null)
            m_Trans = transform;
        return m_Trans;
    }

    public Vector3 GetPos()
    {
        if (m_Trans == null)
            m_Trans = transform;
        return m_Trans.localPosition;
    }



    void OnTriggerEnter(Collider coll)
    {
    }


    /// <summary>
    /// Touching layer 5: a boosted player unit in eat mode scores the other object, removes it and
    /// plays Eating; in every other case the other object plays its eating and this unit is
    /// removed.
    /// </summary>
    void OnTriggerEnter2D(Collider2D coll)
    {
        int layer = coll.gameObject.layer;
        if (layer == FN.LAYER_UNIT_5)
        {
            if (m_MyUnit == true && m_BoostMode && GameManager.Inst().IsEatMode())
            {
                GameManager.Inst().AddBoostPoint(coll.gameObject);
                GameManager.Inst().RemoveUnit(coll.gameObject, false, FN.LAYER_UNIT_5, true);
                Eating();
            }
            else
            {
                GameManager.Inst().PlayEating(coll.gameObject);
                GameManager.Inst().RemoveUnit(gameObject, m_MyUnit, layer);
            }

        }
        else if (layer == FN.LAYER_UNIT_3 || layer == FN.LAYER_UNIT_4)//벽이면
        {
            // The outcome depends on this object's own layer. Layer 3 reverses direction and
            // heading, brings the angles back under PI and holds the bounce for 5 seconds. Layer 4
            // ignores the contact. Any other layer is eaten or removed as in the layer 5 case.
            if (gameObject.layer == FN.LAYER_UNIT_3)
            {
                m_MoveDirection = -m_MoveDirection;
                m_CurrAngle += Mathf.PI;
                m_DistAngle += Mathf.PI;
                if (m_CurrAngle > Mathf.PI)
                    m_CurrAngle -= FN.PI_2;
                if (m_DistAngle > Mathf.PI)
                    m_DistAngle -= FN.PI_2;
                m_AIMoveEventTime = Time.time + 5;
            }
            else if (gameObject.layer == FN.LAYER_UNIT_4)
            {
                //유닛과 유닛은 부딛치지 안는다!!

            }
            else
            {

                if (m_MyUnit == true && m_BoostMode && GameManager.Inst().IsEatMode())
                {
                    GameManager.Inst().AddBoostPoint(coll.gameObject);
                    GameManager.Inst().RemoveUnit(coll.gameObject, false, FN.LAYER_UNIT_5, true);
                    Eating();
                }
                else
                {

                    // PlayEating runs only when the other object is on layer 4.
                    if (layer == FN.LAYER_UNIT_4)
                        GameManager.Inst().PlayEating(coll.gameObject);

                    GameManager.Inst().RemoveUnit(gameObject, m_MyUnit, layer);
                }
            }
        }
        else
        {
            // Any other layer is a pickup, collected only by the player's own unit.
            if (m_MyUnit)
            {
                GameManager.Inst().GetUnit(coll.gameObject);
            }
        }
    }

    void OnDisable()
    {

    }

    public int m_Monster = 0;
	public GameObject m_FireSound;

    /// <summary>
    /// The hit effect and sound play only when asked for and when the position is on camera. If the
    /// loaded prefab has no SfxHitEvent, the instance is destroyed at once. m_Life is cleared in
    /// every case, and AIMoveEvent uses it to drop chase targets.
    /// </summary>
    public void RemoveUnit(bool removesfx , int atkType)
    {
        if (removesfx == true && GameManager.Inst().InCamView(m_Trans.localPosition))
        {
            GameObject obj = ResourcesManager.Load("Hit");

            GameObject efect = FN.CreateGameObject(null, obj, m_Trans.localPosition, Vector3.zero , false);
            SfxHitEvent sfx = efect.GetComponent<SfxHitEvent>();
            if (sfx != null)
            {
                if (m_ColorList.Length == 0)
                    sfx.SetColor(m_BodyColor);
                else
                    sfx.SetColorList(m_ColorList);
            }
            else
            {
                FN.DestroyObject(efect, false);
            }

            GameManager.Inst().RemoveUnitSoundSfx(m_MyUnit , atkType);
        }
		
        m_Life = false;
    }


    public void InitMonster()
    {
        // Random starting heading in [-PI, PI]. Clearing the target through the setter calls
        // SetTargetUser(false) only if a target was held.
        m_CurrAngle = Random.RandomRange(-Mathf.PI, Mathf.PI);
        m_TargetMob = null;
        m_Life = true;
        if (m_SpineAnimation != null)
        {
            m_SpineAnimation.state.SetAnimation(0, "Idle", true);
        }
    }

    /// <summary>
    /// Loads stats through InitUser, then zeroes both heading angles so no turn carries over.
    /// </summary>
    public void InitMyUnit(int _type)
    {
        InitUser(_type);
        m_CurrAngle = 0.0f;
        m_DistAngle = 0.0f;

        if (m_SpineAnimation != null)
        {
            m_SpineAnimation.state.SetAnimation(0, "Idle", true);
        }
    }

    public void InitUser(int _type)
    {
        m_UnitType = _type;

        // Speed, LinkPoint and EatPoint come from DataManager's record for _type, and the trail is
        // cleared so no streak is left from an earlier position.
        STRUCT_UNITDATA data = new STRUCT_UNITDATA();
        DataManager.Inst().GetUnitData(_type, ref data);

        m_Speed = data.Speed;
        m_LinkPoint = data.LinkPoint;
        m_EatPoint = data.EatPoint;
        if (m_Trail != null)
        {
            m_Trail.Clear();
        }
        m_TargetMob = null;
        m_Life = true;
		if (m_SpineAnimation != null) {
			m_SpineAnimation.state.SetAnimation (0, "Idle", true);
		}
    }


    void OnCollisionEnter2D(Collision2D coll)
    {

        int layer = coll.gameObject.layer;
        // A solid contact with layer 5 removes this unit, with no eat-mode check as there is in
        // the trigger path.
        if (layer == FN.LAYER_UNIT_5)
        {
            GameManager.Inst().PlayEating(coll.gameObject);
            GameManager.Inst().RemoveUnit(gameObject, m_MyUnit, layer);
        }
        else if (layer == FN.LAYER_UNIT_3 || layer == FN.LAYER_UNIT_4)//벽이면
        {
            // The wall turn is applied at once: the destination is set equal to the new heading so
            // no easing follows, the direction is recomputed, and the heading holds for 2 seconds.
            if (layer == FN.LAYER_UNIT_3)
            {
                // A coin flip turns the unit a quarter turn one way or the other.
                if (Random.RandomRange(0, 100) < 50)
                    m_CurrAngle += Mathf.PI * 0.5f;
                else
                    m_CurrAngle -= Mathf.PI * 0.5f;

                if (m_CurrAngle > Mathf.PI)
                    m_CurrAngle -= FN.PI_2;
                if (m_CurrAngle < -Mathf.PI)
                    m_CurrAngle += FN.PI_2;
                SetDestAngle(m_CurrAngle);

                m_MoveDirection = FN.GetAngle360ToDiraion(m_CurrAngle);
                m_AIMoveEventTime = Time.time + 2;
            }
            else if (layer == FN.LAYER_UNIT_4)
            {
                //유닛과 유닛은 부딛치지 안는다!!

            }
            else
            {
                GameManager.Inst().RemoveUnit(gameObject, m_MyUnit, layer);
            }
        }


    }


    /// <summary>
    /// Assigned to m_TransMesh whenever the chase target changes.
    /// </summary>
    public Transform m_SpineTrans;
}
