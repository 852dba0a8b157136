// Stand-in for Farseer Physics' World, written from the game's callers in src/. It integrates
// gravity, satisfies joints with an iterative position solver, raises collision events when
// fixture boxes start to overlap, and answers ray casts and point tests. Touching bodies never
// push each other apart.

using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Farseer.Dynamics.Contacts;
using Farseer.Dynamics.Joints;

namespace Farseer.Dynamics
{
    /// <summary>
    /// Called for each hit, nearest first. Return -1 to ignore the hit, 0 to stop, the hit's
    /// fraction to clip the ray there, or 1 to go on.
    /// </summary>
    public delegate float RayCastCallback(Fixture fixture, Vector2 point, Vector2 normal, float fraction);

    /// <summary>
    /// Holds the bodies and joints and steps them.
    /// </summary>
    public class World
    {
        #region Constants

        /// <summary>
        /// Each step is split into substeps, since the position solver loses less of a swing's
        /// energy to short steps.
        /// </summary>
        private const int Substeps = 8;
        private const int JointIterations = 4;

        #endregion

        #region Fields

        internal readonly List<Body> mBodies = new List<Body>();
        private readonly List<Joint> mJoints = new List<Joint>();
        private readonly List<Fixture> mFixtures = new List<Fixture>();
        private HashSet<(Fixture, Fixture)> mTouching = new HashSet<(Fixture, Fixture)>();
        private Vector2 mGravity;

        #endregion

        #region Initialization

        public World(Vector2 gravity)
        {
            mGravity = gravity;
        }

        #endregion

        #region Methods

        public void AddJoint(Joint joint)
        {
            mJoints.Add(joint);
        }

        public void RemoveJoint(Joint joint)
        {
            mJoints.Remove(joint);
        }

        public void RemoveBody(Body body)
        {
            mBodies.Remove(body);
        }

        /// <summary>
        /// Changes take effect at once, so there is nothing to flush.
        /// </summary>
        public void ProcessChanges()
        {
        }

        /// <summary>
        /// In each substep, moves the moving bodies by gravity and velocity, satisfies the joints
        /// and takes each velocity from the corrected motion; then raises collision events. A
        /// zero step moves nothing but still updates which fixtures touch.
        /// </summary>
        public void Step(float dt)
        {
            foreach (Body body in mBodies)
                body.mOldPosition = body.Position;

            if (dt > 0f)
            {
                float h = dt / Substeps;
                for (int step = 0; step < Substeps; step++)
                {
                    foreach (Body body in mBodies)
                    {
                        if (!body.IsMoving)
                            continue;
                        body.mSubstepPosition = body.Position;
                        if (!body.IgnoreGravity)
                            body.LinearVelocity += mGravity * h;
                        body.Position += body.LinearVelocity * h;
                    }
                    for (int i = 0; i < JointIterations; i++)
                    {
                        foreach (Joint joint in mJoints)
                            joint.SolvePosition();
                    }
                    foreach (Body body in mBodies)
                    {
                        if (body.IsMoving)
                            body.LinearVelocity = (body.Position - body.mSubstepPosition) / h;
                    }
                }
            }

            UpdateContacts();
        }

        /// <summary>
        /// Reports the enabled fixtures the segment from point1 to point2 enters, nearest first.
        /// </summary>
        public void RayCast(RayCastCallback callback, Vector2 point1, Vector2 point2)
        {
            List<(float Fraction, Fixture Fixture, Vector2 Normal)> hits = new List<(float, Fixture, Vector2)>();
            foreach (Fixture fixture in GetEnabledFixtures())
            {
                float fraction;
                Vector2 normal;
                if (fixture.RayCast(point1, point2, out fraction, out normal))
                    hits.Add((fraction, fixture, normal));
            }
            hits.Sort((a, b) => a.Fraction.CompareTo(b.Fraction));

            float maxFraction = 1f;
            foreach (var hit in hits)
            {
                if (hit.Fraction > maxFraction)
                    break;
                float result = callback(hit.Fixture, point1 + (point2 - point1) * hit.Fraction, hit.Normal, hit.Fraction);
                if (result == 0f)
                    return;
                if (result > 0f)
                    maxFraction = MathHelper.Min(maxFraction, result);
            }
        }

        /// <summary>
        /// The first enabled polygon or circle fixture holding the point, else null.
        /// </summary>
        public Fixture TestPoint(Vector2 point)
        {
            foreach (Fixture fixture in GetEnabledFixtures())
            {
                if (fixture.TestPoint(point))
                    return fixture;
            }
            return null;
        }

        private List<Fixture> GetEnabledFixtures()
        {
            mFixtures.Clear();
            foreach (Body body in mBodies)
            {
                if (body.Enabled)
                    mFixtures.AddRange(body.mFixtures);
            }
            return mFixtures;
        }

        /// <summary>
        /// Pairs fixtures of different bodies, at least one dynamic, whose boxes overlap and whose
        /// filters accept each other; a moving body's box covers its whole motion this step. Each
        /// pair that was not touching before calls both bodies' handlers, own fixture first.
        /// </summary>
        private void UpdateContacts()
        {
            List<Fixture> fixtures = GetEnabledFixtures();
            Vector2[] lower = new Vector2[fixtures.Count], upper = new Vector2[fixtures.Count];
            for (int i = 0; i < fixtures.Count; i++)
                GetSweptAABB(fixtures[i], out lower[i], out upper[i]);
            HashSet<(Fixture, Fixture)> touching = new HashSet<(Fixture, Fixture)>();
            List<(Fixture, Fixture)> started = new List<(Fixture, Fixture)>();
            for (int i = 0; i < fixtures.Count; i++)
            {
                Fixture a = fixtures[i];
                if (a.Body.BodyType != BodyType.Dynamic)
                    continue;
                for (int j = 0; j < fixtures.Count; j++)
                {
                    Fixture b = fixtures[j];
                    if (b.Body == a.Body || (b.Body.BodyType == BodyType.Dynamic && j < i)
                        || (a.mCollidesWith & b.CollisionCategories) == 0
                        || (b.mCollidesWith & a.CollisionCategories) == 0)
                        continue;
                    if (lower[i].X > upper[j].X || lower[j].X > upper[i].X || lower[i].Y > upper[j].Y || lower[j].Y > upper[i].Y)
                        continue;
                    (Fixture, Fixture) pair = a.mId < b.mId ? (a, b) : (b, a);
                    touching.Add(pair);
                    if (!mTouching.Contains(pair))
                        started.Add(pair);
                }
            }
            mTouching = touching;

            // Handlers may disable or remove bodies, so each call checks both are still enabled.
            foreach ((Fixture a, Fixture b) in started)
            {
                Contact contact = new Contact();
                if (a.Body.Enabled && b.Body.Enabled)
                    a.Body.RaiseCollision(a, b, contact);
                if (a.Body.Enabled && b.Body.Enabled)
                    b.Body.RaiseCollision(b, a, contact);
            }
        }

        private static void GetSweptAABB(Fixture fixture, out Vector2 lower, out Vector2 upper)
        {
            fixture.GetAABB(out lower, out upper);
            Vector2 motion = fixture.Body.mOldPosition - fixture.Body.Position;
            lower = Vector2.Min(lower, lower + motion);
            upper = Vector2.Max(upper, upper + motion);
        }

        #endregion
    }
}
