/*
 * Gives a ScriptEdit on a design surface two verbs: one saves its pattern list to an XML file and
 * the other loads it from one. Initialize stores the edited control, which each verb handler calls
 * once its file dialog returns OK.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.ComponentModel;
using Cyvalio.Script.Controls;

namespace Cyvalio.Script.Controls
{
	public class ScriptEditDesigner : ControlDesigner, IServiceProvider
	{
		private ScriptEdit scrEd;
		private DesignerVerb saveXmlDesignerVerb;
		private DesignerVerb loadXmlDesignerVerb;
		private DesignerVerb editPattsDesignerVerb;

		#region Functions
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			this.scrEd = (ScriptEdit)component;

			saveXmlDesignerVerb = new DesignerVerb("Save to XML...", OnSaveToXmlClick);
			this.Verbs.Add(saveXmlDesignerVerb);

			loadXmlDesignerVerb = new DesignerVerb("Load from XML...", OnLoadFromXmlClick);
			this.Verbs.Add(loadXmlDesignerVerb);
		}
		#endregion Functions

		#region Events
		private void OnSaveToXmlClick(Object sender, EventArgs e)
		{
			using (SaveFileDialog sfDial = new SaveFileDialog())
			{
				sfDial.Title = "Save to XML...";
				sfDial.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";

				if (sfDial.ShowDialog() == DialogResult.OK)
				{
					scrEd.SaveToXml(sfDial.FileName);
				}
			}
		}
		private void OnLoadFromXmlClick(Object sender, EventArgs e)
		{
			IComponentChangeService cntChService =
				(IComponentChangeService)GetService(typeof(IComponentChangeService));
			using (OpenFileDialog ofDial = new OpenFileDialog())
			{
				ofDial.Title = "Load from XML...";
				ofDial.Filter = "XML Files (*.xml)|*.xml|All Files (*.*)|*.*";

				if (ofDial.ShowDialog() == DialogResult.OK)
				{
					scrEd.LoadFromXml(ofDial.FileName);
					// Tells the designer the whole component changed, with no member or values
					// given, so the loaded patterns get serialized and the document counts as
					// modified.
					cntChService.OnComponentChanged(scrEd, null, null, null);
				}
			}
		}
		/// <summary>
		/// Implements IServiceProvider publicly by forwarding to the designer's protected
		/// GetService.
		/// </summary>
		public object GetService(Type serviceType)
		{
			return base.GetService(serviceType);
		}
		#endregion Events
	}
}
