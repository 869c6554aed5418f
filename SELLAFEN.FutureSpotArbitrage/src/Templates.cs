/*
 * A Region that exposes two bindable observable collections, one of template items and one of
 * basis monitor items, each with add and remove wrappers, plus a settable selection command. The
 * constructor creates both collections empty so the wrappers can be called at once.
 */
using SELLAFEN.FutureSpotArbitrage.Themes;
using TORREBEX.WPF.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace SELLAFEN.FutureSpotArbitrage
{
    public class Templates : Region
    {
        public ObservableCollection<TemplateItem> TemplatesCollection { get { return GetValue(() => TemplatesCollection); } set { SetValue(() => TemplatesCollection, value); } }
        public void AddTemplateItem(TemplateItem templateItem)
        {
            this.TemplatesCollection.Add(templateItem);
        }

        /// <summary>
        /// Remove uses the collection's equality check and leaves the collection unchanged when the
        /// item is absent.
        /// </summary>
        public void RemoveTemplateItem(TemplateItem templateItem)
        {
            this.TemplatesCollection.Remove(templateItem);
        }

        public ObservableCollection<BasisMonitorItem> BasisMonitorCollection { get { return GetValue(() => BasisMonitorCollection); } set { SetValue(() => BasisMonitorCollection, value); } }
        public void AddBasisMonitorItem(BasisMonitorItem basisMonitorItem)
        {
            this.BasisMonitorCollection.Add(basisMonitorItem);
        }

        public void RemoveBasisMonitorItem(BasisMonitorItem basisMonitorItem)
        {
            this.BasisMonitorCollection.Remove(basisMonitorItem);
        }
        /// <summary>
        /// No default is assigned, so this stays null until something sets it.
        /// </summary>
        public ICommand ListBoxIetmsSelectionCommand { get { return GetValue(() => ListBoxIetmsSelectionCommand); } set { SetValue(() => ListBoxIetmsSelectionCommand, value); } }

        public Templates()
        {
            this.TemplatesCollection = new ObservableCollection<TemplateItem>();
            this.BasisMonitorCollection = new ObservableCollection<BasisMonitorItem>();

        }
    }
}
