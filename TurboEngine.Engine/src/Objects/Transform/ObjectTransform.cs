/*
 * Keeps the translation, rotation and scale of one ObjectBase both as vectors and as matching
 * matrices, and combines them into pTransformMatrix. Each property setter stores its vector,
 * rebuilds its own matrix and recomputes the combined matrix. It then passes that matrix,
 * multiplied by the object's parent transform, to every direct child, renders when the engine has
 * render-on-change set, and finally raises Changed. Save and Load write and read the three vectors
 * as XML attributes. Load rebuilds all matrices with updates held back, so the combined update
 * runs once.
 */
using System;
using System.Runtime.CompilerServices;


using Microsoft.Xna.Framework;

using System.Xml;
using TurboEngine.Engine.Utils;

namespace TurboEngine.Engine.Objects.Transform
{
    /// <summary>
    /// Provides means to transform a ModelObject
    /// </summary>
    public class ObjectTransform
    {
        internal ObjectBase pObj;
        /// <summary>
        /// The constructor runs Update at once, so obj, its engine and its children list must
        /// already exist.
        /// </summary>
        public ObjectTransform(ObjectBase obj) { pObj = obj; Update(); }
        /// <summary>
        /// Passes the combined transformation on to the children.
        /// </summary>
        private void UpdateChildrenTransform()
        {
            // Children receive this object's transform followed by its parent's, so the chain
            // composes down the hierarchy; only direct children are set here.
            Matrix mat = pTransformMatrix * pObj.pParentTransform;

            foreach (ObjectBase obj in pObj.pChildren)
            {
                obj.pParentTransform = mat;
            }
        }
        /// <summary>
        /// Updates the transformations.
        /// </summary>
        public void Update()
        {
            if (ignoreUpdate) return;
            // XNA uses row vectors, so points are scaled first, then rotated, then translated.
            pTransformMatrix =  Matrix.Multiply(pScaleMatrix, Matrix.Multiply(pRotationMatrix, pTranslationMatrix));
            UpdateChildrenTransform();
            if (pObj.pEngine.pRenderOnChange) pObj.pEngine.Render();            
        }
        
        #region XML_Fileformat

        /// <summary>
        /// Writes a new XML-element called transform to parentNode containing information about
        /// the transformation. Uses xmlDocument as a factory.
        /// </summary>
        public void Save(XmlDocument xmlDocument, XmlNode parentNode)
        {
            XmlElement transformEl = xmlDocument.CreateElement("transform");
            parentNode.AppendChild(transformEl);

            XmlElement translateEl = xmlDocument.CreateElement("translate");
            // ToString follows the current culture; replacing commas with dots writes a decimal
            // point even where the culture uses a comma, so 1,5 is saved as 1.5.
            translateEl.SetAttribute("x", (pTranslation.X).ToString().Replace(',', '.'));
            translateEl.SetAttribute("y", (pTranslation.Y).ToString().Replace(',', '.'));
            translateEl.SetAttribute("z", (pTranslation.Z).ToString().Replace(',', '.'));
            transformEl.AppendChild(translateEl);
            XmlElement rotateEl = xmlDocument.CreateElement("rotate");
            rotateEl.SetAttribute("x", (pRotation.X).ToString().Replace(',', '.'));
            rotateEl.SetAttribute("y", (pRotation.Y).ToString().Replace(',', '.'));
            rotateEl.SetAttribute("z", (pRotation.Z).ToString().Replace(',', '.'));
            transformEl.AppendChild(rotateEl);
            XmlElement scaleEl = xmlDocument.CreateElement("scale");
            scaleEl.SetAttribute("x", (pScale.X).ToString().Replace(',', '.'));
            scaleEl.SetAttribute("y", (pScale.Y).ToString().Replace(',', '.'));
            scaleEl.SetAttribute("z", (pScale.Z).ToString().Replace(',', '.'));
            transformEl.AppendChild(scaleEl);
        }

        /// <summary>
        /// Loads information from parentNode as an XmlElement.
        /// </summary>
        public void Load(XmlDocument xmlDocument, XmlNode parentNode)
        {
            XmlElement transformEl = parentNode["transform"];

            pTranslation = Conv.XmlVectorElementToVector(transformEl["translate"]);
            pRotation = Conv.XmlVectorElementToVector(transformEl["rotate"]);
            pScale = Conv.XmlVectorElementToVector(transformEl["scale"]);
            // With ignoreUpdate set, each of the three calls rebuilds only its own matrix; the
            // single Update after clearing it combines them and renders once. Load raises no
            // Changed.
            ignoreUpdate = true;
            UpdateTranslation();
            UpdateRotation();
            UpdateScale();
            ignoreUpdate = false;
            Update();
        }
        #endregion

        #region Translation
        internal Vector3 pTranslation = new Vector3();
        /// <summary>
        /// Recomputed by Update from the three part matrices; nothing else in this class assigns
        /// it.
        /// </summary>
        internal Matrix pTransformMatrix = Matrix.Identity;
        internal Matrix pTranslationMatrix = Matrix.Identity;
        /// <summary>
        /// Updates the translation matrix.
        /// </summary>
        public void UpdateTranslation()
        {
            pTranslationMatrix = Matrix.CreateTranslation(pTranslation);
            Update();
        }

        public Vector3 Translation
        {
            get { return pTranslation; }
            set
            {
                pTranslation = value;
                // The matrix is rebuilt before Changed is raised, so listeners already see the new
                // transform.
                UpdateTranslation();
                RaiseChanged();
            }
        }
        #endregion

        #region Rotation
        internal Vector3 pRotation = new Vector3();

        internal Matrix pRotationMatrix = Matrix.Identity;
        /// <summary>
        /// Updates the rotation matrix.
        /// </summary>
        public void UpdateRotation()
        {
            // Components are in units of π, with Y as yaw, X as pitch and Z as roll; Rotation (0,
            // 0.5, 0) yaws by 0.5π, a quarter turn.
            pRotationMatrix = Matrix.CreateFromYawPitchRoll(pRotation.Y * ((float)Math.PI), pRotation.X * ((float)Math.PI), pRotation.Z * ((float)Math.PI));
            Update();
        }

        public Vector3 Rotation
        {
            get
            {
                return pRotation;
            }

            set
            {
                pRotation = value;
                UpdateRotation();
                RaiseChanged();
            }
        }
        #endregion

        #region Scale
        /// <summary>
        /// Scale starts at one on each axis, so a new transform leaves the object unchanged.
        /// </summary>
        internal Vector3 pScale = new Vector3(1, 1, 1);

        internal Matrix pScaleMatrix = Matrix.CreateScale(1f, 1f, 1f);
        /// <summary>
        /// Updates the scale matrix.
        /// </summary>
        public void UpdateScale()
        {
            pScaleMatrix = Matrix.CreateScale(pScale);
            Update();
        }

        public Vector3 Scale
        {
            get { return pScale; }
            set
            {
                pScale = value;
                UpdateScale();
                RaiseChanged();
            }
        }
        #endregion

        #region TransformEvent
        private EventHandler Changed_Handler;
        /// <summary>
        /// Set only inside Load, to batch the matrix rebuilds.
        /// </summary>
        private bool ignoreUpdate = false;
        public event EventHandler Changed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { Changed_Handler += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { Changed_Handler -= value; }
        }

        private void RaiseChanged()
        {
            if (Changed_Handler != null)
                Changed_Handler(this, EventArgs.Empty);
        }
        #endregion

        internal Matrix pCustomTransform = Matrix.Identity;
        internal bool pUseCustomTransform = false;
    }
}
