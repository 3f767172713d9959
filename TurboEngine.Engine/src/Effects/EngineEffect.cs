/*
 * Wraps one XNA Effect for the engine: Initialize either loads a compiled effect from the content
 * path or, when that path is empty, builds a white, unlit BasicEffect. After loading, it caches
 * the World, View, Projection and UseVertexColor parameter handles by name, and Update writes the
 * three matrices through those handles, so Initialize must run before Update. Named parameter
 * setters look the parameter up on every call and do nothing when it is absent.
 * EngineEffectCollection is a typed list whose name lookups compare against each effect's Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using TurboEngine.Engine.Utils;
using Microsoft.Xna.Framework;
using System.Windows.Forms;
using System.Collections;

namespace TurboEngine.Engine.Effects
{
    public class EngineEffect : IDisposable
    {
        /// <summary>
        /// Content asset path; when Null.StringFromDBNull turns it into an empty string, Initialize
        /// builds the internal BasicEffect instead of loading.
        /// </summary>
        internal string pFilePath;
        private TEngine pEngine;
        /// <summary>
        /// Null until Initialize runs.
        /// </summary>
        internal Effect eff;

        /// <summary>
        /// Cached by Initialize; each stays null when the effect has no parameter of exactly that
        /// name.
        /// </summary>
        internal EffectParameter epWorld;
        internal EffectParameter epView;
        internal EffectParameter epProjection;
        internal EffectParameter epUseVertexColor;

        internal string pName = "BasicEffect";
        internal bool pIsInit = false;
        private string[] pTechniqueNames = new string[0];
        private string pSelTechniqueName = "";
        /// <summary>
        /// Result of the last SetTechnique; null when that name matched no technique.
        /// </summary>
        internal EffectTechnique pSelTechnique = null;

        internal bool pUseVertexColor = true;

        public EngineEffect(TEngine engine)
        {
            this.pEngine = engine;
        }

        public void Dispose()
        {
            // Only the basic effect made here is this object's own; a loaded one belongs to the
            // content manager.
            if (eff is BasicEffect) eff.Dispose();
        }

        /// <summary>
        /// Returns false both for a missing parameter and for a parameter holding false, so the two
        /// cases look the same to the caller.
        /// </summary>
        public bool GetBoolParameter(string pname)
        {
            EffectParameter ep = FindParameter(pname);
            if (ep != null)
            {
                return ep.GetValueBoolean();
            }
            else return false;
        }

        public void SetParameter(string pname, bool value)
        {
            EffectParameter ep = FindParameter(pname);
            if (ep != null)
            {
                ep.SetValue(value);
            }
        }

        public void SetParameter(string pname, Microsoft.Xna.Framework.Graphics.Color value)
        {
            EffectParameter ep = FindParameter(pname);
            if (ep != null)
            {
                // Colours go to the shader as a Vector4 produced by Conv.ColorToVector4.
                ep.SetValue(Conv.ColorToVector4(value));
            }
        }

        public void SetParameter(string pname, Microsoft.Xna.Framework.Graphics.Texture2D value)
        {
            EffectParameter ep = FindParameter(pname);
            if (ep != null)
            {
                ep.SetValue(value);
            }
        }

        private void UpdateUseVertexColor()
        {
            // Does nothing when the effect has no UseVertexColor parameter, so the flag is kept
            // only in pUseVertexColor.
            if (epUseVertexColor != null) epUseVertexColor.SetValue(this.pUseVertexColor);
        }

        /// <summary>
        /// Возвращает тот объект класса EffectParameter, который соответствует переданному имени.
        /// </summary>
        public EffectParameter FindParameter(string name)
        {
            // Before Initialize there is no effect, so every lookup returns null and the
            // SetParameter overloads become no-ops.
            if (this.eff == null) return null;
            foreach (EffectParameter ep in eff.Parameters)
            {
                // Linear scan with an exact, case-sensitive match; the first parameter with the
                // name wins.
                if (ep.Name == name) return ep;
            }
            return null;
        }

        private EffectTechnique FindTechniqueByName(string tname)
        {
            // Unlike FindParameter there is no null check, so this needs eff set by Initialize.
            foreach (EffectTechnique etqu in this.eff.Techniques)
            {
                if (etqu.Name == tname) return etqu;
            }
            return null;
        }

        public void SetTechnique(string tname)
        {
            this.pSelTechnique = FindTechniqueByName(tname);
            // On an unknown name pSelTechnique becomes null, but pSelTechniqueName keeps the
            // previous name.
            if (pSelTechnique != null) this.pSelTechniqueName = tname;
        }

        public virtual bool Initialize()
        {
            bool useInternal = false;

            if (Null.StringFromDBNull(pFilePath).Length == 0)
            {
                useInternal = true;
            }
            else
            {
                this.eff = pEngine.Content.Load<Effect>(pFilePath);
                // The names array is sized to the technique count and filled in enumeration order,
                // so index 0 is the first technique, which gets selected below.
                this.pTechniqueNames = new string[this.eff.Techniques.Count];
                int etqi = 0;
                foreach (EffectTechnique etqu in this.eff.Techniques)
                {
                    pTechniqueNames[etqi] = etqu.Name;
                    etqi++;
                }
                if (this.pTechniqueNames.Length > 0) SetTechnique(this.pTechniqueNames[0]);
            }

            if (useInternal)
            {
                // Alpha 1, white diffuse and lighting off, with white ambient colour.
                BasicEffect eff = new BasicEffect(pEngine.GraphicsDevice, null);
                eff.Alpha = 1.0f;
                eff.DiffuseColor = new Vector3(1.0f, 1.0f, 1.0f);
                eff.LightingEnabled = false;
                eff.AmbientLightColor = new Vector3(1, 1, 1);
                this.eff = eff;
            }

            // Runs for both branches, so loaded and built-in effects share the same cached
            // handles.
            epWorld = this.FindParameter("World");
            epView = this.FindParameter("View");
            epProjection = this.FindParameter("Projection");
            epUseVertexColor = this.FindParameter("UseVertexColor");
            // The flag set before Initialize reaches the new effect.
            UpdateUseVertexColor();
            pIsInit = true;

            return true;
        }

        public virtual void Update(Matrix world, Matrix view, Matrix projection)
        {
            // Needs Initialize to have found World, View and Projection; a missing one is null
            // here and the call throws.
            epWorld.SetValue(world);
            epView.SetValue(view);
            epProjection.SetValue(projection);
        }

        public bool UseVertexColor
        {
            get { return this.pUseVertexColor; }
            set
            {
                // The value is stored, pushed into the effect, and then the engine is told via
                // OnChangeRender that the scene's rendering changed.
                this.pUseVertexColor = value;
                this.UpdateUseVertexColor();
                pEngine.OnChangeRender();
            }
        }

        public string Name
        {
            // EngineEffectCollection matches against this value, which defaults to "BasicEffect".
            get { return this.pName; }
            set { this.pName = value; }
        }
    }

    public class EngineEffectCollection : CollectionBase
    {
        public EngineEffect FindByName(string name)
        {
            // Returns the first effect whose name matches, so a duplicate name resolves to the
            // earlier entry; null when none matches.
            foreach (EngineEffect effect in List)
            {
                if (effect.pName == name) return effect;
            }
            return null;
        }

        public int FindIndexByName(string name)
        {
            for (int i = 0; i < List.Count; i++)
            {
                EngineEffect effect = (EngineEffect)List[i];
                if (effect.pName == name) return i;
            }
            // -1 signals no match, which the string indexer's setter uses to skip the write.
            return -1;
        }

        public EngineEffect this[int index]
        {
            get { return (EngineEffect)List[index]; }
            set { List[index] = value; }
        }

        public EngineEffect this[string name]
        {
            get { return FindByName(name); }
            set
            {
                int i = FindIndexByName(name);
                // An unknown name is ignored rather than added to the list.
                if (i >= 0) List[i] = value;
            }
        }

        public int Add(EngineEffect value)
        {
            // Returns the index the new item was stored at.
            return List.Add(value);
        }

        public int IndexOf(EngineEffect value)
        {
            return List.IndexOf(value);
        }

        public void Insert(int index, EngineEffect value)
        {
            List.Insert(index, value);
        }

        public void Remove(EngineEffect value)
        {
            List.Remove(value);
        }

        public bool Contains(EngineEffect value)
        {
            return List.Contains(value);
        }
    }
}
