using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace LorreNor.KingSwing
{
    /// <summary>
    /// Manages a list of all the assets for the game separated by type. 
    /// </summary>
    public static class AssetManager
    {
        //Asset base type
        static readonly Type smAssetBaseType = typeof(Asset);

        /// <summary>
        /// Stores all the asset lists by their type.
        /// </summary>
        static Dictionary<Type, List<Asset>> smAssetLists = new Dictionary<Type, List<Asset>>();
        /// <summary>
        /// Must be set before any asset code that loads through it; the registry itself never reads
        /// it.
        /// </summary>
        public static ContentManager ContentManager { get; set; }

        /// <summary>
        /// Returns a copy of every asset of T's base kind, or null when none was ever associated.
        /// Every entry is cast to T, so asking for a subclass when the list holds siblings throws
        /// InvalidCastException.
        /// </summary>
        public static T[] FindGroup<T>() where T : Asset
        {
            // The walk assumes T derives from Asset through at least one level; passing Asset
            // itself would walk past object and hit a null BaseType.
            Type t = typeof(T);
            //find the topmost asset base type
            while (t.BaseType != smAssetBaseType)
                t = t.BaseType;

            List<Asset> assets;
            smAssetLists.TryGetValue(t, out assets);
            if (assets != null)
            {
                T[] arr = new T[assets.Count];
                for (int i = 0; i < assets.Count; ++i)
                    arr[i] = (T)assets[i];
                return arr;
            }
            return null;

        }

        /// <summary>
        /// Like FindGroup, but keeps only entries the predicate accepts, and returns null instead
        /// of an empty array when nothing matches.
        /// </summary>
        public static T[] FindGroup<T>(Predicate<T> match) where T : Asset
        {
            Type t = typeof(T);
            //find the topmost asset base type
            while (t.BaseType != smAssetBaseType)
                t = t.BaseType;

            List<Asset> assets;
            smAssetLists.TryGetValue(t, out assets);
            if (assets != null)
            {
                // All entries are cast before filtering, so a sibling subclass in the same list
                // throws even if the predicate would reject it.
                var group = new List<T>();
                foreach (var asset in assets)
                    group.Add((T)asset);
                
                var matches = new List<T>();
                foreach (var asset in group)
                    if (match(asset))
                        matches.Add(asset);

                if (matches.Count == 0)
                    return null;
                else
                    return matches.ToArray();
            }
            return null;

        }

        /// <summary>
        /// Find an asset id by name.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int FindID<T>(string name) where T : Asset
        {
            // Returns the index within the base-kind list, which is the id accepted by Find(int);
            // -1 when the kind or name is absent. The first entry with a matching name wins.
            Type t = typeof (T);
            //find the topmost asset base type
            while (t.BaseType != smAssetBaseType)
                t = t.BaseType;

            List<Asset> assets;
            if (smAssetLists.TryGetValue(t,out assets))
            {
                for (int i = 0; i < assets.Count;++i)
                {
                    if (assets[i].Name == name)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds an asset by name.
        /// </summary>
        /// <typeparam name="T">Type of Asset sub-class to search for.</typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public static T Find<T>(string name) where T : Asset
        {
            // Returns the first asset with an equal name, cast to T, or null. A matching entry of
            // another subclass throws on the cast.
            Type t = typeof(T);
            //find the topmost asset base type
            while (t.BaseType != smAssetBaseType)
                t = t.BaseType;

            List<Asset> assets;
            smAssetLists.TryGetValue(t, out assets);
            if (assets != null)
                foreach (var asset in assets)
                    if (asset.Name == name)
                        return (T)asset;
            //asset not found
            return null;
        }

        /// <summary>
        /// Finds the asset by id.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id"></param>
        /// <returns>Returns the asset at the specified index, or null.</returns>
        public static T Find<T>(int id) where T : Asset
        {
            // Negative ids, including the -1 from FindID, return null rather than indexing.
            if (id < 0)
                return null;

            Type t = typeof(T);
            //find the topmost asset base type
            while (t.BaseType != smAssetBaseType)
                t = t.BaseType;


            List<Asset> assets;
            if (smAssetLists.TryGetValue(t,out assets))
                if (id < assets.Count)
                    return (T) assets[id];

            return null;
        }

        /// <summary>
        /// Replaces the asset within the list.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="asset"></param>
        public static void Replace<T>(T asset) where T : Asset
        {
            // Replacement keeps the asset's index, so ids handed out earlier stay valid.
            if (asset == null)
                throw new ArgumentException("Replaced asset cannot be null.", "asset");

            Type t = typeof(T);
            //find the topmost asset base type
            while (t.BaseType != smAssetBaseType)
                t = t.BaseType;

            // Only the first entry with the same name is replaced; both the missing kind and the
            // missing name throw the same ArgumentException.
            if (!smAssetLists.ContainsKey(t))
                throw new ArgumentException("The asset to replace doesn't exist.", "asset");

            var list = smAssetLists[t];
            bool found = false;
            for (int i = 0; i < list.Count; ++i)
            {
                var a = list[i];
                if (a.Name == asset.Name)
                {
                    list[i] = asset;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                throw new ArgumentException("The asset to replace doesn't exist.", "asset");
            }
        }

        /// <summary>
        /// Manually associates an asset with the list. 
        /// This should only be done when an asset is created on the fly and not at content load or compile time, 
        /// i.e. code-generated Asset instance or a level file asset.
        /// </summary>
        /// <typeparam name="T">Asset derived type.</typeparam>
        /// <param name="asset"></param>
        public static void Associate<T>(T asset) where T : Asset
        {
            // Lists are created on first association of each base kind. Duplicate names are still
            // appended, since the loop over existing names only breaks and adds nothing;
            // CreateInstance checks names before calling this.
            Type t = typeof(T);
            //find the topmost asset base type
            while (t.BaseType != smAssetBaseType)
                t = t.BaseType;

            List<Asset> assets;
            if (!smAssetLists.TryGetValue(t, out assets))
            {
                 smAssetLists.Add(t,assets = new List<Asset>());
            }
            else
            {
                foreach (var existing in assets)
                    if (existing.Name == asset.Name)
                        break;
            }
            assets.Add(asset);
        }

        /// <summary>
        /// Manually dissociates an asset with the list. This should not need to be used in most cases.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="asset"></param>
        public static void Dissociate<T>(T asset) where T : Asset
        {
            Type t = typeof(T);
            //find the topmost asset base type
            while (t.BaseType != smAssetBaseType)
                t = t.BaseType;

            List<Asset> assets;
            if (!smAssetLists.TryGetValue(t, out assets))
            {
                return;
            }
            foreach (var existing in assets)
                if (existing.Name == asset.Name)
                    break;
            // Removes by reference through List.Remove, not by name, and only the first
            // occurrence; a missing kind or asset is ignored.
            assets.Remove(asset);
        }

        /// <summary>
        /// Empties the list but keeps the key, so FindGroup afterwards returns an empty array
        /// rather than null.
        /// </summary>
        public static void Clear<T>() where T : Asset
        {
            Type t = typeof(T);
            //find the topmost asset base type
            while (t.BaseType != smAssetBaseType)
                t = t.BaseType;

            List<Asset> assets;
            if (smAssetLists.TryGetValue(t, out assets))
                assets.Clear();
        }

        /// <summary>
        /// Constructs T with the given arguments, rejects a name already present for the base kind,
        /// then registers it. The lookup uses Find&lt;T&gt;, so a name clash with another subclass
        /// can throw a cast error instead.
        /// </summary>
        public static T CreateInstance<T>(params object[] args) where T : Asset
        {
            var t = typeof(T);
            T instance = (T) Activator.CreateInstance(t, args);
            if (instance == null)
                return null;

            if (Find<T>(instance.Name) != null)
                throw new ArgumentException("Unable to create " + t.Name + " <" + instance.Name + ">. Another with the same name already exists.");

            Associate<T>(instance);

            return instance;
        }
    }
}
