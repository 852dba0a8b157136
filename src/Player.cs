/*
 * Builds and runs a ragdoll for the player out of thirteen Farseer physics bodies: three feathers,
 * a head, a torso, and two arms and two legs of two parts each, joined by revolute joints with
 * angle limits. For each part, the constructor loads the texture, traces the shape found in its
 * pixel data into a polygon, recentres and scales it, splits it into convex pieces and builds a
 * dynamic body from them. It then places each body at a fixed offset from a base point and joins
 * neighbouring parts. Kill detaches every joint so the parts fall apart, and Reset puts the joints
 * back, clears motion and re-poses every part; the shared mIsAttached flag keeps joints from being
 * removed or added twice. Draw renders each sprite at its body's position and rotation, while the
 * impulse methods push either the whole ragdoll or only its torso and forearms.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Farseer.Dynamics;
using Farseer.Dynamics.Joints;
using Farseer.Common;
using Farseer.Common.Decomposition;
using Farseer.Factories;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Holds every body, joint and sprite of the ragdoll; all of them are created once in the
    /// constructor and then reused by Kill and Reset rather than rebuilt.
    /// </summary>
    public class Player
    {
        /// <summary>
        /// Point on the right forearm, relative to its centre, where the grapple starts; it is
        /// converted from (1, 10) pixels but never multiplied by mScale, so it stays that size
        /// whatever the ragdoll's scale.
        /// </summary>
        public readonly Vector2 ForearmAnchor = Units.ToSimUnits(new Vector2(1.0f, 10.0f));
        
        //Feather offsets from body
        private readonly Vector2[] mFeatherOffsets = 
        {
            Units.ToSimUnits(new Vector2(55.5f, 12.0f)),
            Units.ToSimUnits(new Vector2(60.0f, 9.5f)),
            Units.ToSimUnits(new Vector2(67.0f, 9.0f))
        };
        //Body piece offsets from body
        private readonly Vector2 mHeadOffset = Units.ToSimUnits(new Vector2(68.0f, 35.5f));
        /// <summary>
        /// Each offset is a part's centre relative to the rig's base point, in unscaled simulation
        /// units; every use multiplies it by the scale, and each joint's local anchors are derived
        /// from it, so moving one offset also moves that part's joints.
        /// </summary>
        private readonly Vector2 mBodyOffset = Units.ToSimUnits(new Vector2(62.5f, 65.0f));
        /// <summary>
        /// Both shoulders share this offset, as both forearms, thighs and feet share theirs, so
        /// left and right parts start on top of each other; no part lists Categories.Player in
        /// CollidesWith, so the overlapping parts do not push each other apart.
        /// </summary>
        private readonly Vector2 mShoulderOffset = Units.ToSimUnits(new Vector2(58.5f, 57.5f));
        private readonly Vector2 mForearmOffset = Units.ToSimUnits(new Vector2(60.0f, 87.0f));
        private readonly Vector2 mThighOffset = Units.ToSimUnits(new Vector2(60.0f, 92.0f));
        private readonly Vector2 mFootOffset = Units.ToSimUnits(new Vector2(61.6f, 110.5f));

        //World
        private World mWorld;
        /// <summary>
        /// True while all joints are in the world; it starts true because the constructor adds
        /// every joint, and Kill and Reset test it so each joint is removed or added at most once
        /// per cycle.
        /// </summary>
        private Boolean mIsAttached = true;
        /// <summary>
        /// Scale given to the constructor; Reset and Draw reuse it so positions and sprite sizes
        /// keep matching the scaled collision shapes.
        /// </summary>
        private float mScale;
        
        //Sprites
        private Sprite[] mFeatherSprites;
        private Sprite mHeadSprite;
        private Sprite mBodySprite;
        private Sprite mLeftShoulderSprite, mLeftForearmSprite, mLeftThighSprite, mLeftFootSprite;
        private Sprite mRightShoulderSprite, mRightForearmSprite, mRightThighSprite, mRightFootSprite;
        
        //Bodies
        private Body[] mFeathers;
        private Body mHead, mBody;
        private Body mLeftShoulder, mLeftForearm, mLeftThigh, mLeftFoot;
        private Body mRightShoulder, mRightForearm, mRightThigh, mRightFoot;
        
        //Joints
        private RevoluteJoint[] mFeatherJoints;
        private RevoluteJoint mNeckJoint;
        private RevoluteJoint mLeftShoulderJoint, mLeftElbowJoint, mLeftHipJoint, mLeftKneeJoint;
        private RevoluteJoint mRightShoulderJoint, mRightElbowJoint, mRightHipJoint, mRightKneeJoint;
        
        /// <summary>
        /// Set by Kill and cleared by Reset; nothing in this class reads it.
        /// </summary>
        public Boolean IsDead
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Torso position in simulation units, not display units.
        /// </summary>
        public Vector2 Position
        {
            get { return mBody.Position; }
        }
        
        public Body Body
        {
            get { return mBody; }
        }
        
        public Body LeftForearm
        {
            get { return mLeftForearm; }
        }
        
        public Body RightForearm
        {
            get { return mRightForearm; }
        }
        
        public Vector2 GrappleOrigin
        {
            get
            {
                // ForearmAnchor is rotated by the forearm's rotation, so the grapple leaves from
                // the same point that the rope joint holds.
                return mRightForearm.Position + Vector2.Transform(ForearmAnchor, Matrix.CreateRotationZ(mRightForearm.Rotation));
            }
        }
        
        /// <summary>
        /// Every part goes through the same steps in order: load texture, make sprite, copy pixels,
        /// trace polygon, recentre, scale, split into convex pieces, create body, then join.
        /// Recentring has to come before scaling because the sprite origin is in pixels; scaling
        /// first would shift each shape away from its sprite's centre.
        /// </summary>
        public Player(World world, Vector2 position, float scale)
        {
            mWorld = world;
            mScale = scale;
            
            // Turns the display-unit spawn point into the rig base in simulation units: shift 64
            // pixels up and left, convert, then scale. For example, (164, 164) becomes the sim
            // equivalent of (100, 100) pixels, and with scale 2 the base lands at the equivalent
            // of (200, 200), because the scale multiplies the whole position, not only the
            // offsets.
            position = Units.ToSimUnits(position - new Vector2(64)) * scale;
            
            //Textures
            Texture[] featherTextures = { Texture.Load("Creature/Gorilla/Feather1"), 
                                          Texture.Load("Creature/Gorilla/Feather2"), 
                                          Texture.Load("Creature/Gorilla/Feather3") };
            Texture headTexture = Texture.Load("Creature/Gorilla/Head");
            Texture bodyTexture = Texture.Load("Creature/Gorilla/Body");
            Texture rightShoulderTexture = Texture.Load("Creature/Gorilla/RightShoulder");
            Texture rightForearmTexture = Texture.Load("Creature/Gorilla/RightForearm");
            Texture rightThighTexture = Texture.Load("Creature/Gorilla/RightThigh");
            Texture rightFootTexture = Texture.Load("Creature/Gorilla/RightFoot");
            Texture leftShoulderTexture = Texture.Load("Creature/Gorilla/LeftShoulder");
            Texture leftForearmTexture = Texture.Load("Creature/Gorilla/LeftForearm");
            Texture leftThighTexture = Texture.Load("Creature/Gorilla/LeftThigh");
            Texture leftFootTexture = Texture.Load("Creature/Gorilla/LeftFoot");

            //Sprites
            mFeatherSprites = new Sprite[3];
            // Every sprite's origin is half its texture size, its centre; that same origin later
            // recentres the collision polygon and is passed to DrawSprite, which keeps image and
            // shape aligned.
            for (int i = 0; i < 3; i++)
                mFeatherSprites[i] = new Sprite(null, featherTextures[i], featherTextures[i].Size, featherTextures[i].Size / 2.0f);
            mHeadSprite = new Sprite(null, headTexture, headTexture.Size, headTexture.Size / 2.0f);
            mBodySprite = new Sprite(null, bodyTexture, bodyTexture.Size, bodyTexture.Size / 2.0f);
            mLeftShoulderSprite = new Sprite(null, leftShoulderTexture, leftShoulderTexture.Size, leftShoulderTexture.Size / 2.0f);
            mLeftForearmSprite = new Sprite(null, leftForearmTexture, leftForearmTexture.Size, leftForearmTexture.Size / 2.0f);
            mLeftThighSprite = new Sprite(null, leftThighTexture, leftThighTexture.Size, leftThighTexture.Size / 2.0f);
            mLeftFootSprite = new Sprite(null, leftFootTexture, leftFootTexture.Size, leftFootTexture.Size / 2.0f);
            mRightShoulderSprite = new Sprite(null, rightShoulderTexture, rightShoulderTexture.Size, rightShoulderTexture.Size / 2.0f);
            mRightForearmSprite = new Sprite(null, rightForearmTexture, rightForearmTexture.Size, rightForearmTexture.Size / 2.0f);
            mRightThighSprite = new Sprite(null, rightThighTexture, rightThighTexture.Size, rightThighTexture.Size / 2.0f);
            mRightFootSprite = new Sprite(null, rightFootTexture, rightFootTexture.Size, rightFootTexture.Size / 2.0f);
            
            //Vertex data
            uint[][] featherVertexData = new uint[3][];
            // Each buffer holds one element per texel (Texture.Length), so GetData can fill it
            // with the packed pixel values that PolygonTools reads below.
            for (int i = 0; i < 3; i++)
                featherVertexData[i] = new uint[featherTextures[i].Length];
            uint[] headVertexData = new uint[headTexture.Length];
            uint[] bodyVertexData = new uint[bodyTexture.Length];
            uint[] leftShoulderVertexData = new uint[leftShoulderTexture.Length];
            uint[] leftForearmVertexData = new uint[leftForearmTexture.Length];
            uint[] leftThighVertexData = new uint[leftThighTexture.Length];
            uint[] leftFootVertexData = new uint[leftFootTexture.Length];
            uint[] rightShoulderVertexData = new uint[rightShoulderTexture.Length];
            uint[] rightForearmVertexData = new uint[rightForearmTexture.Length];
            uint[] rightThighVertexData = new uint[rightThighTexture.Length];
            uint[] rightFootVertexData = new uint[rightFootTexture.Length];

            //Transfer data
            for (int i = 0; i < 3; i++)
                featherTextures[i].GetData(featherVertexData[i]);
            headTexture.GetData(headVertexData);
            bodyTexture.GetData(bodyVertexData);
            leftShoulderTexture.GetData(leftShoulderVertexData);
            leftForearmTexture.GetData(leftForearmVertexData);
            leftThighTexture.GetData(leftThighVertexData);
            leftFootTexture.GetData(leftFootVertexData);
            rightShoulderTexture.GetData(rightShoulderVertexData);
            rightForearmTexture.GetData(rightForearmVertexData);
            rightThighTexture.GetData(rightThighVertexData);
            rightFootTexture.GetData(rightFootVertexData);
            
            //Geometry
            Vertices[] featherVertices = new Vertices[3];
            // CreatePolygon traces the outline of the shape in the pixel data, using the texture
            // width to split the flat buffer into rows, and yields a polygon in pixel coordinates
            // with (0, 0) at the texture's top-left corner.
            for (int i = 0; i < 3; i++)
                featherVertices[i] = PolygonTools.CreatePolygon(featherVertexData[i], featherTextures[i].Width, false);
            Vertices headVertices = PolygonTools.CreatePolygon(headVertexData, headTexture.Width, false);
            Vertices bodyVertices = PolygonTools.CreatePolygon(bodyVertexData, bodyTexture.Width, false);
            Vertices leftShoulderVertices = PolygonTools.CreatePolygon(leftShoulderVertexData, leftShoulderTexture.Width, false);
            Vertices leftForearmVertices = PolygonTools.CreatePolygon(leftForearmVertexData, leftForearmTexture.Width, false);
            Vertices leftThighVertices = PolygonTools.CreatePolygon(leftThighVertexData, leftThighTexture.Width, false);
            Vertices leftFootVertices = PolygonTools.CreatePolygon(leftFootVertexData, leftFootTexture.Width, false);
            Vertices rightShoulderVertices = PolygonTools.CreatePolygon(rightShoulderVertexData, rightShoulderTexture.Width, false);
            Vertices rightForearmVertices = PolygonTools.CreatePolygon(rightForearmVertexData, rightForearmTexture.Width, false);
            Vertices rightThighVertices = PolygonTools.CreatePolygon(rightThighVertexData, rightThighTexture.Width, false);
            Vertices rightFootVertices = PolygonTools.CreatePolygon(rightFootVertexData, rightFootTexture.Width, false);

            //Translate origins
            for (int i = 0; i < 3; i++)
                featherVertices[i].Translate(-mFeatherSprites[i].Origin);
            // Subtracting the sprite origin moves each polygon so the texture centre becomes (0,
            // 0), the point a body's position refers to and the point Draw places at that
            // position.
            headVertices.Translate(-mHeadSprite.Origin);
            bodyVertices.Translate(-mBodySprite.Origin);
            leftShoulderVertices.Translate(-mLeftShoulderSprite.Origin);
            leftForearmVertices.Translate(-mLeftForearmSprite.Origin);
            leftThighVertices.Translate(-mLeftThighSprite.Origin);
            leftFootVertices.Translate(-mLeftFootSprite.Origin);
            rightShoulderVertices.Translate(-mRightShoulderSprite.Origin);
            rightForearmVertices.Translate(-mRightForearmSprite.Origin);
            rightThighVertices.Translate(-mRightThighSprite.Origin);
            rightFootVertices.Translate(-mRightFootSprite.Origin);

            //Scale
            Vector2 s = Units.ToSimUnits(new Vector2(scale));
            for (int i = 0; i < 3; i++)
                featherVertices[i].Scale(ref s);
            headVertices.Scale(ref s);
            bodyVertices.Scale(ref s);
            leftShoulderVertices.Scale(ref s);
            leftForearmVertices.Scale(ref s);
            leftThighVertices.Scale(ref s);
            leftFootVertices.Scale(ref s);
            rightShoulderVertices.Scale(ref s);
            rightForearmVertices.Scale(ref s);
            rightThighVertices.Scale(ref s);
            rightFootVertices.Scale(ref s);

            //Convex partition
            System.Collections.Generic.List<Vertices>[] featherSubGeometry = new System.Collections.Generic.List<Vertices>[3];
            // Farseer polygon shapes must be convex, so each traced outline, which may be concave,
            // is split into convex pieces that become fixtures of one compound body.
            for (int i = 0; i < 3; i++)
                featherSubGeometry[i] = BayazitDecomposer.ConvexPartition(featherVertices[i]);
            System.Collections.Generic.List<Vertices> headSubGeometry = BayazitDecomposer.ConvexPartition(headVertices);
            System.Collections.Generic.List<Vertices> bodySubGeometry = BayazitDecomposer.ConvexPartition(bodyVertices);
            System.Collections.Generic.List<Vertices> leftShoulderSubGeometry = BayazitDecomposer.ConvexPartition(leftShoulderVertices);
            System.Collections.Generic.List<Vertices> leftForearmSubGeometry = BayazitDecomposer.ConvexPartition(leftForearmVertices);
            System.Collections.Generic.List<Vertices> leftThighSubGeometry = BayazitDecomposer.ConvexPartition(leftThighVertices);
            System.Collections.Generic.List<Vertices> leftFootSubGeometry = BayazitDecomposer.ConvexPartition(leftFootVertices);
            System.Collections.Generic.List<Vertices> rightShoulderSubGeometry = BayazitDecomposer.ConvexPartition(rightShoulderVertices);
            System.Collections.Generic.List<Vertices> rightForearmSubGeometry = BayazitDecomposer.ConvexPartition(rightForearmVertices);
            System.Collections.Generic.List<Vertices> rightThighSubGeometry = BayazitDecomposer.ConvexPartition(rightThighVertices);
            System.Collections.Generic.List<Vertices> rightFootSubGeometry = BayazitDecomposer.ConvexPartition(rightFootVertices);

            //Bodies
            mFeathers = new Body[3];
            for (int i = 0; i < 3; i++)
            {
                mFeathers[i] = BodyFactory.CreateCompoundPolygon(world, featherSubGeometry[i], scale);
                mFeathers[i].BodyType = BodyType.Dynamic;
                mFeathers[i].CollisionCategories = Categories.Player;
                // Feathers collide only with Ground, so, unlike every other part, they never make
                // contact with the DeathThreshold or PiranhaThreshold categories.
                mFeathers[i].CollidesWith = Categories.Ground;
                // Start position is the rig base plus the part's scaled offset, the same formula
                // Reset uses.
                mFeathers[i].Position = position + mFeatherOffsets[i] * scale;
            }
            
            mHead = BodyFactory.CreateCompoundPolygon(world, headSubGeometry, mScale);
            mHead.BodyType = BodyType.Dynamic;
            mHead.CollisionCategories = Categories.Player;
            // The head and each of the other nine non-feather parts collide with Ground and both
            // threshold categories, so any of them can touch those areas.
            mHead.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mHead.Position = position + mHeadOffset * scale;
            
            mBody = BodyFactory.CreateCompoundPolygon(world, bodySubGeometry, scale);
            mBody.BodyType = BodyType.Dynamic;
            mBody.CollisionCategories = Categories.Player;
            mBody.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mBody.Position = position + mBodyOffset * scale;
            
            mLeftShoulder = BodyFactory.CreateCompoundPolygon(world, leftShoulderSubGeometry, scale);
            mLeftShoulder.BodyType = BodyType.Dynamic;
            mLeftShoulder.CollisionCategories = Categories.Player;
            mLeftShoulder.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mLeftShoulder.Position = position + mShoulderOffset * scale;
            
            mLeftForearm = BodyFactory.CreateCompoundPolygon(world, leftForearmSubGeometry, scale);
            mLeftForearm.BodyType = BodyType.Dynamic;
            mLeftForearm.CollisionCategories = Categories.Player;
            mLeftForearm.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mLeftForearm.Position = position + mForearmOffset * scale;
            
            mRightShoulder = BodyFactory.CreateCompoundPolygon(world, rightShoulderSubGeometry, scale);
            mRightShoulder.BodyType = BodyType.Dynamic;
            mRightShoulder.CollisionCategories = Categories.Player;
            mRightShoulder.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mRightShoulder.Position = position + mShoulderOffset * scale;
            
            mRightForearm = BodyFactory.CreateCompoundPolygon(world, rightForearmSubGeometry, scale);
            mRightForearm.BodyType = BodyType.Dynamic;
            mRightForearm.CollisionCategories = Categories.Player;
            mRightForearm.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mRightForearm.Position = position + mForearmOffset * scale;

            mLeftThigh = BodyFactory.CreateCompoundPolygon(world, leftThighSubGeometry, scale);
            mLeftThigh.BodyType = BodyType.Dynamic;
            mLeftThigh.CollisionCategories = Categories.Player;
            mLeftThigh.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mLeftThigh.Position = position + mThighOffset * scale;

            mLeftFoot = BodyFactory.CreateCompoundPolygon(world, leftFootSubGeometry, scale);
            mLeftFoot.BodyType = BodyType.Dynamic;
            mLeftFoot.CollisionCategories = Categories.Player;
            mLeftFoot.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mLeftFoot.Position = position + mFootOffset * scale;
            
            mRightThigh = BodyFactory.CreateCompoundPolygon(world, rightThighSubGeometry, scale);
            mRightThigh.BodyType = BodyType.Dynamic;
            mRightThigh.CollisionCategories = Categories.Player;
            mRightThigh.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mRightThigh.Position = position + mThighOffset * scale;

            mRightFoot = BodyFactory.CreateCompoundPolygon(world, rightFootSubGeometry, scale);
            mRightFoot.BodyType = BodyType.Dynamic;
            mRightFoot.CollisionCategories = Categories.Player;
            mRightFoot.CollidesWith = Categories.Ground | Categories.DeathThreshold | Categories.PiranhaThreshold;
            mRightFoot.Position = position + mFootOffset * scale;

            // anchor is reassigned before each joint: a rig-space point written in unscaled
            // pixels, multiplied by scale, then converted to simulation units.
            Vector2 anchor = Vector2.Zero;
            
            //Joints
            mFeatherJoints = new RevoluteJoint[3];
            
            anchor = Units.ToSimUnits(new Vector2(58.5f, 15.14f) * scale);
            // Each local anchor is the shared world anchor minus that body's scaled offset, giving
            // the anchor relative to each body's centre; this matches only because both bodies are
            // unrotated when the joint is built.
            mFeatherJoints[0] = new RevoluteJoint(mHead, mFeathers[0], anchor - mHeadOffset * scale, anchor - mFeatherOffsets[0] * scale);
            
            anchor = Units.ToSimUnits(new Vector2(62.57f, 13.79f) * scale);
            mFeatherJoints[1] = new RevoluteJoint(mHead, mFeathers[1], anchor - mHeadOffset * scale, anchor - mFeatherOffsets[1] * scale);
            
            anchor = Units.ToSimUnits(new Vector2(66.86f, 13.86f) * scale);
            mFeatherJoints[2] = new RevoluteJoint(mHead, mFeathers[2], anchor - mHeadOffset * scale, anchor - mFeatherOffsets[2] * scale);
            
            for (int i = 0; i < 3; i++)
            {
                // Each feather can swing at most 15 degrees either way relative to the head.
                mFeatherJoints[i].LowerLimit = MathHelper.ToRadians(-15.0f);
                mFeatherJoints[i].UpperLimit = MathHelper.ToRadians(15.0f);
                mFeatherJoints[i].LimitEnabled = true;

                // A joint made with new has no effect until AddJoint puts it in the world; Kill
                // and Reset later remove and re-add these same joint objects.
                world.AddJoint(mFeatherJoints[i]);
            }
            
            anchor = Units.ToSimUnits(new Vector2(62.5f, 34.0f) * scale);
            // With the anchor at (62.5, 34) pixels, the head's local anchor is (62.5 - 68, 34 -
            // 35.5) = (-5.5, -1.5) pixels and the torso's is (0, -31) pixels, each then scaled and
            // converted, so the neck sits 31 pixels above the torso centre.
            mNeckJoint = new RevoluteJoint(mHead, mBody, anchor - mHeadOffset * scale, anchor - mBodyOffset * scale);
            // Neither limit includes zero, the relative angle at which head and torso are created,
            // so once the world steps the joint turns them into the 15 to 45 degree range.
            mNeckJoint.LowerLimit = MathHelper.ToRadians(15.0f);
            mNeckJoint.UpperLimit = MathHelper.ToRadians(45.0f);
            mNeckJoint.LimitEnabled = true;
            world.AddJoint(mNeckJoint);
            
            anchor = Units.ToSimUnits(new Vector2(57.25f, 46.75f) * scale);
            mLeftShoulderJoint = new RevoluteJoint(mBody, mLeftShoulder, anchor - mBodyOffset * scale, anchor - mShoulderOffset * scale);
            // The upper arm can swing through half a turn one way but only 15 degrees the other.
            mLeftShoulderJoint.LowerLimit = MathHelper.ToRadians(-180.0f);
            mLeftShoulderJoint.UpperLimit = MathHelper.ToRadians(15.0f);
            mLeftShoulderJoint.LimitEnabled = true;
            world.AddJoint(mLeftShoulderJoint);
            
            anchor = Units.ToSimUnits(new Vector2(57.25f, 73.75f) * scale);
            mLeftElbowJoint = new RevoluteJoint(mLeftShoulder, mLeftForearm, anchor - mShoulderOffset * scale, anchor - mForearmOffset * scale);
            // This range also excludes zero, the angle at creation, so the forearm is kept bent by
            // at least 10 degrees relative to the upper arm once the solver acts.
            mLeftElbowJoint.LowerLimit = MathHelper.ToRadians(-135.0f);
            mLeftElbowJoint.UpperLimit = MathHelper.ToRadians(-10.0f);
            mLeftElbowJoint.LimitEnabled = true;
            world.AddJoint(mLeftElbowJoint);
            
            anchor = Units.ToSimUnits(new Vector2(59.86f, 86.0f) * scale);
            mLeftHipJoint = new RevoluteJoint(mBody, mLeftThigh, anchor - mBodyOffset * scale, anchor - mThighOffset * scale);
            // The thigh can swing 70 degrees one way and 15 the other relative to the torso.
            mLeftHipJoint.LowerLimit = MathHelper.ToRadians(-70.0f);
            mLeftHipJoint.UpperLimit = MathHelper.ToRadians(15.0f);
            mLeftHipJoint.LimitEnabled = true;
            world.AddJoint(mLeftHipJoint);
            
            anchor = Units.ToSimUnits(new Vector2(60.93f, 101.64f) * scale);
            mLeftKneeJoint = new RevoluteJoint(mLeftThigh, mLeftFoot, anchor - mThighOffset * scale, anchor - mFootOffset * scale);
            // The knee bends one way only, from straight up to 135 degrees.
            mLeftKneeJoint.LowerLimit = MathHelper.ToRadians(0.0f);
            mLeftKneeJoint.UpperLimit = MathHelper.ToRadians(135.0f);
            mLeftKneeJoint.LimitEnabled = true;
            world.AddJoint(mLeftKneeJoint);

            anchor = Units.ToSimUnits(new Vector2(57.25f, 46.75f) * scale);
            // Right-side joints repeat the left-side ones with identical anchors and limits, since
            // both sides share the same offsets.
            mRightShoulderJoint = new RevoluteJoint(mBody, mRightShoulder, anchor - mBodyOffset * scale, anchor - mShoulderOffset * scale);
            mRightShoulderJoint.LowerLimit = MathHelper.ToRadians(-180.0f);
            mRightShoulderJoint.UpperLimit = MathHelper.ToRadians(15.0f);
            mRightShoulderJoint.LimitEnabled = true;
            world.AddJoint(mRightShoulderJoint);
            
            anchor = Units.ToSimUnits(new Vector2(57.25f, 73.75f) * scale);
            mRightElbowJoint = new RevoluteJoint(mRightShoulder, mRightForearm, anchor - mShoulderOffset * scale, anchor - mForearmOffset * scale);
            mRightElbowJoint.LowerLimit = MathHelper.ToRadians(-135.0f);
            mRightElbowJoint.UpperLimit = MathHelper.ToRadians(-10.0f);
            mRightElbowJoint.LimitEnabled = true;
            world.AddJoint(mRightElbowJoint);
            
            anchor = Units.ToSimUnits(new Vector2(59.86f, 86.0f) * scale);
            mRightHipJoint = new RevoluteJoint(mBody, mRightThigh, anchor - mBodyOffset * scale, anchor - mThighOffset * scale);
            mRightHipJoint.LowerLimit = MathHelper.ToRadians(-70.0f);
            mRightHipJoint.UpperLimit = MathHelper.ToRadians(15.0f);
            mRightHipJoint.LimitEnabled = true;
            world.AddJoint(mRightHipJoint);
            
            anchor = Units.ToSimUnits(new Vector2(60.93f, 101.64f) * scale);
            mRightKneeJoint = new RevoluteJoint(mRightThigh, mRightFoot, anchor - mThighOffset * scale, anchor - mFootOffset * scale);
            mRightKneeJoint.LowerLimit = MathHelper.ToRadians(0.0f);
            mRightKneeJoint.UpperLimit = MathHelper.ToRadians(135.0f);
            mRightKneeJoint.LimitEnabled = true;
            world.AddJoint(mRightKneeJoint);
        }
        
        /// <summary>
        /// Applies the same impulse to all thirteen bodies; since each body's velocity changes by
        /// the impulse divided by its own mass, light parts such as feathers are pushed faster than
        /// heavy ones, and the joints pull the difference back together.
        /// </summary>
        public void ApplyLinearImpulse(Vector2 impulse)
        {
            for (int i = 0; i < 3; i++)
                mFeathers[i].ApplyLinearImpulse(impulse);
            mHead.ApplyLinearImpulse(impulse);
            mBody.ApplyLinearImpulse(impulse);
            mLeftShoulder.ApplyLinearImpulse(impulse);
            mLeftForearm.ApplyLinearImpulse(impulse);
            mLeftThigh.ApplyLinearImpulse(impulse);
            mLeftFoot.ApplyLinearImpulse(impulse);
            mRightShoulder.ApplyLinearImpulse(impulse);
            mRightForearm.ApplyLinearImpulse(impulse);
            mRightThigh.ApplyLinearImpulse(impulse);
            mRightFoot.ApplyLinearImpulse(impulse);
        }
        
        /// <summary>
        /// Full impulse goes to the torso and half to each forearm, so the rig receives twice the
        /// impulse in total; (0, -10) gives the torso (0, -10) and each forearm (0, -5).
        /// </summary>
        public void Launch(Vector2 impulse)
        {
            mBody.ApplyLinearImpulse(impulse);
            mLeftForearm.ApplyLinearImpulse(impulse / 2.0f);
            mRightForearm.ApplyLinearImpulse(impulse / 2.0f);
        }
        
        /// <summary>
        /// Joints are removed only while attached, so a second Kill removes nothing; the bodies
        /// stay in the world and fall apart freely, and IsDead is set in either case.
        /// </summary>
        public void Kill()
        {
            if (mIsAttached)
            {
                for (int i = 0; i < 3; i++)
                    mWorld.RemoveJoint(mFeatherJoints[i]);
                mWorld.RemoveJoint(mNeckJoint);
                mWorld.RemoveJoint(mLeftShoulderJoint);
                mWorld.RemoveJoint(mLeftElbowJoint);
                mWorld.RemoveJoint(mLeftHipJoint);
                mWorld.RemoveJoint(mLeftKneeJoint);
                mWorld.RemoveJoint(mRightShoulderJoint);
                mWorld.RemoveJoint(mRightElbowJoint);
                mWorld.RemoveJoint(mRightHipJoint);
                mWorld.RemoveJoint(mRightKneeJoint);

                mIsAttached = false;
            }

            IsDead = true;
        }
        
        /// <summary>
        /// Restores the rig around position, which is used directly as a simulation-unit base with
        /// offsets times mScale and no 64-pixel shift, unlike the display-unit argument the
        /// constructor converts.
        /// </summary>
        public void Reset(Vector2 position)
        {
            // Joints are re-added only if Kill removed them, so resetting a player that is still
            // attached adds no duplicates.
            if (!mIsAttached)
            {
                for (int i = 0; i < 3; i++)
                    mWorld.AddJoint(mFeatherJoints[i]);
                mWorld.AddJoint(mNeckJoint);
                mWorld.AddJoint(mLeftShoulderJoint);
                mWorld.AddJoint(mLeftElbowJoint);
                mWorld.AddJoint(mLeftHipJoint);
                mWorld.AddJoint(mLeftKneeJoint);
                mWorld.AddJoint(mRightShoulderJoint);
                mWorld.AddJoint(mRightElbowJoint);
                mWorld.AddJoint(mRightHipJoint);
                mWorld.AddJoint(mRightKneeJoint);

                mIsAttached = true;
            }
            
            // ResetDynamics clears each body's motion so nothing from before the reset carries
            // into the new pose.
            for (int i = 0; i < 3; i++)
                mFeathers[i].ResetDynamics();
            mHead.ResetDynamics();
            mBody.ResetDynamics();
            mLeftShoulder.ResetDynamics();
            mLeftForearm.ResetDynamics();
            mLeftThigh.ResetDynamics();
            mLeftFoot.ResetDynamics();
            mRightShoulder.ResetDynamics();
            mRightForearm.ResetDynamics();
            mRightThigh.ResetDynamics();
            mRightFoot.ResetDynamics();
            
            for (int i = 0; i < 3; i++)
            {
                mFeathers[i].Position = position + mFeatherOffsets[i] * mScale;
                // Every part goes back to rotation 0, the same unrotated pose the joints were
                // built in, so each joint's local anchors line up again.
                mFeathers[i].Rotation = 0.0f;
            }
            mHead.Position = position + mHeadOffset * mScale;
            mHead.Rotation = 0.0f;
            mBody.Position = position + mBodyOffset * mScale;
            mBody.Rotation = 0.0f;
            mLeftShoulder.Position = position + mShoulderOffset * mScale;
            mLeftShoulder.Rotation = 0.0f;
            mLeftForearm.Position = position + mForearmOffset * mScale;
            mLeftForearm.Rotation = 0.0f;
            mLeftThigh.Position = position + mThighOffset * mScale;
            mLeftThigh.Rotation = 0.0f;
            mLeftFoot.Position = position + mFootOffset * mScale;
            mLeftFoot.Rotation = 0.0f;
            mRightShoulder.Position = position + mShoulderOffset * mScale;
            mRightShoulder.Rotation = 0.0f;
            mRightForearm.Position = position + mForearmOffset * mScale;
            mRightForearm.Rotation = 0.0f;
            mRightThigh.Position = position + mThighOffset * mScale;
            mRightThigh.Rotation = 0.0f;
            mRightFoot.Position = position + mFootOffset * mScale;
            mRightFoot.Rotation = 0.0f;
            
            // A zero-length step lets the world run once at the new positions without advancing
            // time.
            mWorld.Step(0);
            
            IsDead = false;
        }

        /// <summary>
        /// Each part is drawn at its body's position converted to display units, with its rotation,
        /// the shared scale and the centre origin used for the collision shape, so each sprite
        /// covers its body's shape.
        /// </summary>
        public void Draw(Graphics graphics)
        {
            Vector2 scale = new Vector2(mScale);
            // Every call uses layer depth 0, so overlap follows call order: left limbs first, then
            // torso, feathers, right leg and head, with the right arm last.
            graphics.DrawSprite(mLeftShoulderSprite, 0, Color.White, Units.ToDisplayUnits(mLeftShoulder.Position), mLeftShoulder.Rotation, scale, mLeftShoulderSprite.Origin, SpriteEffects.None, 0.0f);
            graphics.DrawSprite(mLeftForearmSprite, 0, Color.White, Units.ToDisplayUnits(mLeftForearm.Position), mLeftForearm.Rotation, scale, mLeftForearmSprite.Origin, SpriteEffects.None, 0.0f);
            graphics.DrawSprite(mLeftThighSprite, 0, Color.White, Units.ToDisplayUnits(mLeftThigh.Position), mLeftThigh.Rotation, scale, mLeftThighSprite.Origin, SpriteEffects.None, 0.0f);
            graphics.DrawSprite(mLeftFootSprite, 0, Color.White, Units.ToDisplayUnits(mLeftFoot.Position), mLeftFoot.Rotation, scale, mLeftFootSprite.Origin, SpriteEffects.None, 0.0f);
            
            graphics.DrawSprite(mBodySprite, 0, Color.White, Units.ToDisplayUnits(mBody.Position), mBody.Rotation, scale, mBodySprite.Origin, SpriteEffects.None, 0.0f);
            
            for (int i = 0; i < 3; i++)
                graphics.DrawSprite(mFeatherSprites[i], 0, Color.White, Units.ToDisplayUnits(mFeathers[i].Position), mFeathers[i].Rotation, scale, mFeatherSprites[i].Origin, SpriteEffects.None, 0.0f);
                
            graphics.DrawSprite(mRightThighSprite, 0, Color.White, Units.ToDisplayUnits(mRightThigh.Position), mRightThigh.Rotation, scale, mRightThighSprite.Origin, SpriteEffects.None, 0.0f);
            graphics.DrawSprite(mRightFootSprite, 0, Color.White, Units.ToDisplayUnits(mRightFoot.Position), mRightFoot.Rotation, scale, mRightFootSprite.Origin, SpriteEffects.None, 0.0f);
            
            graphics.DrawSprite(mHeadSprite, 0, Color.White, Units.ToDisplayUnits(mHead.Position), mHead.Rotation, scale, mHeadSprite.Origin, SpriteEffects.None, 0.0f);
            
            graphics.DrawSprite(mRightShoulderSprite, 0, Color.White, Units.ToDisplayUnits(mRightShoulder.Position), mRightShoulder.Rotation, scale, mRightShoulderSprite.Origin, SpriteEffects.None, 0.0f);
            graphics.DrawSprite(mRightForearmSprite, 0, Color.White, Units.ToDisplayUnits(mRightForearm.Position), mRightForearm.Rotation, scale, mRightForearmSprite.Origin, SpriteEffects.None, 0.0f);
        }
    }
}
