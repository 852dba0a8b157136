/*
 * Fires a grapple line from the player and hooks it to the first rock or bird it reaches, tying
 * the player's forearm to that body with a Farseer rope joint. Toggle drives the states: None goes
 * to Shooting, which becomes Connected on a hit or Retracting at full length, and Connected goes
 * back to Retracting. Update grows or shrinks the line in fixed steps and ray casts each new
 * segment; a hit runs SetConnection and then Connect. Retract and Remove take the joints out
 * again. World and player are read from GameplayManager on each call, and Connected is raised once
 * per hook.
 */
namespace LorreNor.KingSwing
{
    #region Using Statements

    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Media;

    using Farseer;
    using Farseer.Dynamics;
    using Farseer.Dynamics.Contacts;
    using Farseer.Dynamics.Joints;
    #endregion

    public class Rope
    {
        #region Constants

        /// <summary>
        /// Seconds per step; each step changes the length by SectionLength. At 60 frames per second
        /// that is about 8 steps, or 1.6 units, per frame.
        /// </summary>
        public const float ShootDelta = 0.002f;
        public const float RetractDelta = 0.002f;
        public const float SectionLength = 0.2f;

        /// <summary>
        /// A rock hook's joint is never shorter than MinRopeLength. A shot that reaches
        /// MaxRopeLength without a hook turns into a retract.
        /// </summary>
        public const float MinRopeLength = 4f;
        public const float MaxRopeLength = 13f;

        #endregion

        #region Fields

        private float mRopeLength;
        private float mElapsedRopeTime;
        /// <summary>
        /// The aim point: MaxRopeLength out along the shot direction while moving, and the hook
        /// point once connected.
        /// </summary>
        private Vector2 mDestination;
        private Body mTargetBody;
        private Fixture mConnectedFixture;
        private RevoluteJoint mHandJoint;
        private RopeJoint mRopeJoint;
        private RopeState mState = RopeState.None;
        /// <summary>
        /// Set on connecting and cleared only when the rope is fully back or removed. While it is
        /// set, retracting does not look for a new hook.
        /// </summary>
        private bool mRecentlyConnected;

        // visuals
        private Texture mDayTex, mNightTex;

        #endregion

        #region Events

        public event Action Connected;

        #endregion

        #region Properties

        public RopeState State { get { return mState; } }
        public Fixture ConnectedFixture { get { return mConnectedFixture; } }
        public Body ConnectedBody { get { return mTargetBody; } }
        public Vector2 ConnectedPosition {
            get {
                if (mTargetBody == null)
                    return Vector2.Zero;

                return mTargetBody.Position;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Day and night vine textures, picked in Draw by GameplayManager.IsNight.
        /// </summary>
        public Rope() {
            mDayTex = Texture.Load("Environment/Rope/Day/Vine");
            mNightTex = Texture.Load("Environment/Rope/Night/Vine");
        }

        #endregion

        #region Methods

        public void Update(float deltaTime)
        {
            World world = GameplayManager.World;
            Player p = GameplayManager.Player;

            // Only Shooting and Retracting do work here; while Connected, the joints move the
            // player.
            switch (mState)
            {
                case RopeState.Shooting:
                    mElapsedRopeTime += deltaTime;
                    // Leftover time carries over between frames. For example, 0.0167 s gives 8
                    // steps and keeps 0.0007 s, and growth from 0 reaches 13 after 65 steps. The
                    // loop also stops as soon as a hook connects inside it.
                    while (mElapsedRopeTime >= ShootDelta &&
                        mRopeLength < MaxRopeLength && mState != RopeState.Connected)
                    {
                        mElapsedRopeTime -= ShootDelta;
                        float lastRopeLength = mRopeLength;
                        mRopeLength += SectionLength;
                        mRopeLength = Math.Min(mRopeLength, MaxRopeLength);
                        Vector2 startWorldOrigin = p.GrappleOrigin;
                        // Each step re-aims from the current grapple origin, so the segment
                        // follows the player's motion. Only the direction toward mDestination is
                        // kept.
                        Vector2 dir = mDestination - startWorldOrigin;
                        dir.Normalize();
                        Vector2 beginPt = startWorldOrigin + dir * lastRopeLength;
                        Vector2 endPt = startWorldOrigin + dir * mRopeLength;

                        // A zero-length segment cannot be ray cast, so the point itself is tested
                        // for a fixture.
                        if (beginPt == endPt)
                        {
                            SetConnection(world.TestPoint(beginPt), beginPt);
                        }
                        else {
                            world.RayCast(GrappleRayCallback, beginPt, endPt);
                        }
                    }
                    // Reaching full length without a hook turns the shot into a retract.
                    if (mRopeLength == MaxRopeLength && mState != RopeState.Connected)
                    {
                        mElapsedRopeTime = 0f;
                        Retract();
                    }
                    break;
                case RopeState.Retracting:
                    mElapsedRopeTime += deltaTime;
                    // Like the shooting loop, it stops once a hook sets the state to Connected.
                    while (mElapsedRopeTime >= RetractDelta &&
                        mRopeLength > 0f && mState != RopeState.Connected)
                    {
                        mElapsedRopeTime -= RetractDelta;
                        float lastRopeLength = mRopeLength;
                        mRopeLength -= SectionLength;
                        mRopeLength = Math.Max(mRopeLength, 0f);
                        // After a hook has been let go, the shrinking line cannot hook again until
                        // it is fully back.
                        if (!mRecentlyConnected)
                        {
                            // check for connection to rope at this new length
                            Vector2 startWorldOrigin = p.GrappleOrigin;
                            Vector2 dir = mDestination - startWorldOrigin;
                            dir.Normalize();
                            // Keeps mDestination MaxRopeLength out along the aim from the current
                            // origin, so the search ray keeps the aim as the player moves.
                            mDestination = startWorldOrigin + dir * MaxRopeLength;
                            // The cast over the full aim records the first rock or bird in
                            // mTargetBody. The hook itself comes from the segment cast below.
                            world.RayCast(SearchRayCallback, startWorldOrigin, mDestination);
                            // dir is unit length, so these points lie at the old and new rope
                            // lengths along the aim.
                            Vector2 beginPt = startWorldOrigin + dir * lastRopeLength;
                            Vector2 endPt = startWorldOrigin + dir * mRopeLength;

                            if (beginPt == endPt)
                            {
                                SetConnection(world.TestPoint(beginPt), beginPt);
                            }
                            else {
                                world.RayCast(GrappleRayCallback, beginPt, endPt);
                            }
                        }
                    }
                    // Fully pulled back without a hook, so the rope goes idle and the next
                    // retract may hook again.
                    if (mRopeLength == 0f && mState != RopeState.Connected)
                    {
                        mElapsedRopeTime = 0f;
                        mState = RopeState.None;
                        mRecentlyConnected = false;
                    }
                    break;
            }
        }
        public void Draw(Graphics graphics)
        {
            // Nothing is drawn while idle.
            if (mState == RopeState.None)
                return;
            Player p = GameplayManager.Player;
            Vector2 dir = mDestination - p.GrappleOrigin;
            dir.Normalize();

            Vector2 pt0 = p.GrappleOrigin, pt1 = Vector2.Zero;
            Vector2 worldPt0 = Units.ToDisplayUnits(pt0);
            Vector2 worldPt1 = Vector2.Zero;

            switch (mState)
            {
                case RopeState.Shooting:
                    pt1 = pt0 + dir * mRopeLength;
                    worldPt1 = Units.ToDisplayUnits(pt1);
                    break;
                case RopeState.Connected:
                    // Connected draws between the joint's world anchors, from forearm to hook
                    // point, so the line follows the swing rather than the aim.
                    worldPt0 = Units.ToDisplayUnits(mRopeJoint.WorldAnchorA);
                    worldPt1 = Units.ToDisplayUnits(mRopeJoint.WorldAnchorB);
                    break;
                case RopeState.Retracting:
                    pt1 = pt0 + dir * mRopeLength;
                    worldPt1 = Units.ToDisplayUnits(pt1);
                    break;
                default:
                    break;
            }
            // Angle and length come from the display-space endpoints. The texture is stretched
            // along X by the distance and pivots at its left edge, halfway up, so it starts at the
            // first point.
            float angle = (float)Math.Atan2(worldPt1.Y - worldPt0.Y, worldPt1.X - worldPt0.X);

            Texture currentTexture = GameplayManager.IsNight ? mNightTex : mDayTex;

            graphics.DrawTexture(currentTexture, Color.White,
                worldPt0, angle, new Vector2(Vector2.Distance(worldPt0, worldPt1), 1f),
                new Vector2(0, currentTexture.Height / 2f), SpriteEffects.None, 0f);

        }

        // call relevant single action functions based on state
        // (wrapper for shoot, connect, etc. calls)
        public void Toggle(Vector2 direction)
        {
            switch (mState)
            {
                case RopeState.None:
                    // A zero direction gives no aim and is ignored. Presses during Shooting or
                    // Retracting do nothing.
                    if (direction != Vector2.Zero)
                    {
                        Shoot(direction);
                    }
                    break;
                case RopeState.Connected:
                    Retract();
                    break;
                default:
                    break;
            }
        }
        public void Remove()
        {
            // Sets the rope idle at once from any state, taking out both joints and clearing the
            // target, length and hook flag. Unlike Retract, it does not draw the line back.
            World world = GameplayManager.World;
            // remove controller state
            mState = RopeState.None;

            // remove all joints
            if (mRopeJoint != null)
            {
                world.RemoveJoint(mRopeJoint);
                mRopeJoint = null;
            }
            if (mHandJoint != null)
            {
                world.RemoveJoint(mHandJoint);
                mHandJoint = null;
            }

            // flush the change queue so that subsequent physics requests/changes are expected
            world.ProcessChanges();

            // reset internal rope state
            mDestination = Vector2.Zero;
            mRopeLength = 0f;
            mTargetBody = null;
            mConnectedFixture = null;
            mRecentlyConnected = false;
        }
        #endregion

        #region Private Methods

        private void Shoot(Vector2 direction)
        {
            World world = GameplayManager.World;
            Player p = GameplayManager.Player;

            this.mState = RopeState.Shooting;

            // start a RayCastCallback
            Vector2 startWorldOrigin = p.GrappleOrigin;
            // Only the direction matters later, since Update normalizes it again. A unit direction
            // puts mDestination exactly MaxRopeLength away.
            mDestination = startWorldOrigin + direction * MaxRopeLength;

            // This cast only notes a target body; the line itself grows in Update.
            world.RayCast(SearchRayCallback, startWorldOrigin, mDestination);
        }
        private void Connect(Vector2 point, float maxRopeLength)
        {
            World world = GameplayManager.World;
            Player p = GameplayManager.Player;

            mState = RopeState.Connected;
            // The hook point becomes the destination for Draw and a later retract. The rope joint
            // ties the right forearm anchor to the hook point, in the target's local frame, up to
            // maxRopeLength. The revolute joint pins the left forearm to the right at the same
            // anchor.
            mDestination = point;

            // establish rope joint
            mRopeJoint = new RopeJoint(p.RightForearm, mTargetBody, p.ForearmAnchor, mTargetBody.GetLocalPoint(point));
            mRopeJoint.MaxLength = maxRopeLength;

            mHandJoint = new RevoluteJoint(p.LeftForearm, p.RightForearm, p.ForearmAnchor, p.ForearmAnchor);
            mRecentlyConnected = true;

            world.AddJoint(mRopeJoint);
            world.AddJoint(mHandJoint);

            // Applies the joint additions now, so the hook is live before Connected handlers run.
            world.ProcessChanges();

            if (Connected != null)
                Connected();
        }
        private void Retract()
        {
            World world = GameplayManager.World;
            // mRopeLength is kept, so the line shrinks back from its hooked length. mTargetBody
            // and mConnectedFixture are left as they were.
            mState = RopeState.Retracting;

            if (mRopeJoint != null)
            {
                world.RemoveJoint(mRopeJoint);
                mRopeJoint = null;
            }
            if (mHandJoint != null)
            {
                world.RemoveJoint(mHandJoint);
                mHandJoint = null;
            }
            // Flushes the queued removals so the player swings free right away.
            world.ProcessChanges();
        }

        #endregion

        #region Callbacks

        // used when we want to figure out what object we hit (to bind to it)
        // without changing the length we shot out.
        private float SearchRayCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction)
        {
            // Only rock and bird fixtures count. A match sets only mTargetBody, so ConnectedBody
            // can report this body before any hook.
            if (fixture != null) {
                if (fixture.CollisionCategories == Categories.Rock 
                    || fixture.CollisionCategories == Categories.Bird) {
                    mTargetBody = fixture.Body;
                    return 0; // signal early termination
                }
            }
            // -1 tells Farseer to ignore this fixture and keep casting.
            return -1;
        }
        private float GrappleRayCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction)
        {
            if (SetConnection(fixture, point))
            {
                return 0;
            }
            // Returning the hit fraction clips the ray there, so any later reports are for closer
            // fixtures.
            return fraction;
        }

        private bool SetConnection(Fixture fixture, Vector2 point)
        {
            if (fixture != null)
            {
                if (fixture.CollisionCategories == Categories.Rock 
                    || fixture.CollisionCategories == Categories.Bird)
                {
                    mTargetBody = fixture.Body;
                    mConnectedFixture = fixture;
                    // A bird hook gets a fixed length of 2. A rock hook keeps the reached length
                    // but no less than MinRopeLength; for example, a hit at 2.6 gives 4 and a hit
                    // at 9.2 gives 9.2.
                    float maxRopeLength = 
                        fixture.CollisionCategories == Categories.Bird 
                            ? 2
                            : Math.Max(mRopeLength, MinRopeLength);
                    this.Connect(point, maxRopeLength);
                    return true;
                }
            }
            return false;
        }
        #endregion

    }
}
