/*
 * Loads a fixed set of 3D models from the content pipeline once, at construction, and serves them
 * by name.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Data
{
    public class ModelManager
    {
        Dictionary<string, Model> Items;

        public Model this[string key]
        {
            get
            {
                // Unknown names throw KeyNotFoundException, as the dictionary indexer does.
                return Items[key];
            }
        }

        public string[] GetKeys()
        {
            // Returns a fresh array of the loaded names, so callers can iterate without touching
            // the dictionary.
            return Items.Keys.ToArray();
        }

        public ModelManager()
        {
            Items = new Dictionary<string, Model>();

            Load(
                "sky",
                "grave",
                "grave2",
                "grave3",
                "house",
                "torii",
                "toriir",
                "toro",
                "step",
                "saku",
                "sakur",
                "total",
                "entrance",
                "build_sample",
                "build_broken",
                "cave",
                "arcade"
                );
        }

        void Load(params string[] names)
        {
            foreach (string name in names)
            {
                // Each name is loaded from the content path prefixed with model\. A repeated name
                // makes Dictionary.Add throw, and a failing load aborts the constructor.
                Items.Add(name, @_.Game.Content.Load<Model>("model\\" + name));
            }
        }
    }
}
