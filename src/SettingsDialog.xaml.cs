/*
 * A WPF settings dialog that acts as its own data context and exposes each option as a property
 * that raises PropertyChanged when set, so bindings refresh. The constructor fills in defaults,
 * Load can then override them from an XML file in a given folder, and Save writes the current
 * values back to that file. Tolerances are held as text with the current culture's decimal
 * separator but stored with "." in the file. Two integer options are held zero-based but stored
 * one-based. The complexity choice is kept in application settings instead, and it and the
 * building-elements flag are mirrored into static fields that other code can read.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Windows;
using WpfUtils.Annotations;
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace WpfUtils
{
    /// <summary>
    /// Interaction logic for SettingsDialog.xaml
    /// </summary>
    public partial class SettingsDialog : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances. It changes only when ComplexitySelectedIndex is set, so it
        /// reads 0 until a dialog has been constructed.
        /// </summary>
        public static int ExportComplexity;
        /// <summary>
        /// Starts true, but every constructor sets UseBuildingElements to false, which resets this
        /// to false until Load or the user changes it.
        /// </summary>
        public static bool ExportUsingBuildingElements = true;
        /// <summary>
        /// Captured once in the constructor and used for the defaults, the tooltips and the
        /// Load/Save conversions. Text typed after a later culture change would therefore not be
        /// converted correctly.
        /// </summary>
        private readonly string _decimalSeparator;
        /// <summary>
        /// Never set by the constructor, Load or Save, so it stays at the enum default (Visible)
        /// unless a caller changes it.
        /// </summary>
        public Visibility AdvancedTabVisibility
        {
            get { return _advancedTabVisibility; }
            set
            {
                _advancedTabVisibility = value;
                RaisePropertyChanged("AdvancedTabVisibility");
            }
        }

        /// <summary>
        /// Held zero-based. Load subtracts 1 from the stored number and Save adds 1, so a file
        /// value of "2" becomes 1 here.
        /// </summary>
        public int GBXMLImportPriority
        {
            get { return _GBXMLImportPriority; }
            set {
                _GBXMLImportPriority = value;
                RaisePropertyChanged("GBXMLImportPriority");
            }
        }

        /// <summary>
        /// Kept as text so that what the user typed round-trips unchanged. Nothing in this class
        /// parses it or checks its range.
        /// </summary>
        public string AdjacencySeparationTolerance
        {
            get { return _adjacencySeparationTolerance; }
            set
            {
                _adjacencySeparationTolerance = value;
                RaisePropertyChanged("AdjacencySeparationTolerance");
            }
        }
        public string AdjacencyAngularTolerance
        {
            get { return _adjacencyAngularTolerance; }
            set
            {
                _adjacencyAngularTolerance = value;
                RaisePropertyChanged("AdjacencyAngularTolerance");
            }
        }

        /// <summary>
        /// Each bool property below stores its value and raises PropertyChanged with its own name.
        /// That string must match the property name exactly, or bound controls will not refresh.
        /// </summary>
        public bool CombineBlocksInStoreys
        {
            get { return _combineBlocksInStoreys; }
            set
            {
                _combineBlocksInStoreys = value;
                RaisePropertyChanged("CombineBlocksInStoreys");
            }
        }

        public bool ImportGbxmlThermalProperties
        {
            get { return _importGbxmlThermalProperties; }
            set
            {
                _importGbxmlThermalProperties = value;
                RaisePropertyChanged("ImportGbxmlThermalProperties");
            }
        }

        public bool AllowOpenManifoldBuildingBlocks
        {
            get { return _allowOpenManifoldBuildingBlocks; }
            set
            {
                _allowOpenManifoldBuildingBlocks = value;
                RaisePropertyChanged("AllowOpenManifoldBuildingBlocks");
            }
        }

        public bool ImportGbxmlBlockMode
        {
            get { return _importGbxmlBlockMode; }
            set
            {
                _importGbxmlBlockMode = value;
                RaisePropertyChanged("ImportGbxmlBlockMode");
            }
        }

        public bool ImportGbxmlShadeSurfaces
        {
            get { return _importGbxmlShadeSurfaces; }
            set
            {
                _importGbxmlShadeSurfaces = value;
                RaisePropertyChanged("ImportGbxmlShadeSurfaces");
            }
        }

        public bool MergeCoPlanarGbxmlShadeSurfaces
        {
            get { return _mergeCoPlanarGbxmlShadeSurfaces; }
            set
            {
                _mergeCoPlanarGbxmlShadeSurfaces = value;
                RaisePropertyChanged("MergeCoPlanarGbxmlShadeSurfaces");
            }
        }
        
        /// <summary>
        /// Initialised here and again in the constructor, so it is true before Load runs.
        /// </summary>
        bool _mergeAllowed = true;
        public bool MergeAllowed
        {
            get { return _mergeAllowed; }
            set
            {
                _mergeAllowed = value;
                RaisePropertyChanged("MergeAllowed");
            }
        }

        public bool MergeHVAC
        {
            get { return _mergeHVAC; }
            set
            {
                _mergeHVAC = value;
                RaisePropertyChanged("MergeHVAC");
            }
        }

        public bool MergeAssemblies
        {
            get { return _mergeAssemblies; }
            set
            {
                _mergeAssemblies = value;
                RaisePropertyChanged("MergeAssemblies");
            }
        }

        public bool MergeComponentBlocks
        {
            get { return _mergeComponentBlocks; }
            set
            {
                _mergeComponentBlocks = value;
                RaisePropertyChanged("MergeComponentBlocks");
            }
        }

        /// <summary>
        /// Zero-based in the same way as GBXMLImportPriority: Load turns a stored "1" into 0, and
        /// Save turns 0 back into "1".
        /// </summary>
        public int MergeOpeningOption
        {
            get { return _mergeOpeningOption; }
            set
            {
                _mergeOpeningOption = value;
                RaisePropertyChanged("MergeOpeningOption");
            }
        }

        /// <summary>
        /// The setter also writes the static ExportUsingBuildingElements, so code reading the
        /// static sees whatever value was last set on any instance.
        /// </summary>
        public bool UseBuildingElements
        {
            get { return _useBuildingElements; }
            set
            {
                _useBuildingElements = value;
                ExportUsingBuildingElements = value;
                RaisePropertyChanged("UseBuildingElements");
            }
        }
        
        /// <summary>
        /// The five labels are ordered so that their positions match the values stored in
        /// ComplexitySelectedIndex. Reordering them changes what a saved index means.
        /// </summary>
        public ObservableCollection<string> ComplexityTypes
        {
            get { return _complexityTypes; }
            set
            {
                _complexityTypes = value;
                RaisePropertyChanged("ComplexityTypes");
            }
        }

        /// <summary>
        /// Has no backing field. The getter reads application settings directly, and every set
        /// saves those settings to disk before copying the value into the static ExportComplexity.
        /// </summary>
        public int ComplexitySelectedIndex
        {
            get { return Properties.Settings.Default.Complexity; }
            set
            {
                Properties.Settings.Default.Complexity = value;
                Properties.Settings.Default.Save();
                ExportComplexity = Properties.Settings.Default.Complexity;
                RaisePropertyChanged("ComplexitySelectedIndex");
            }
        }

        /// <summary>
        /// Read-only and never raised through PropertyChanged. Its range text matches the bounds
        /// enforced by AdjacencySeparationToleranceRule.
        /// </summary>
        public string AdjacencyToleranceTooltip
        {
            get { return "Enter a number in the range 0" + _decimalSeparator + "001 to 2" + _decimalSeparator + "000"; }
        }
        /// <summary>
        /// States a range of 1.0 to 10.0 using the same separator.
        /// </summary>
        public string AngularToleranceTooltip
        {
            get { return "Enter a number in the range 1" + _decimalSeparator + "0 to 10" + _decimalSeparator + "0"; }
        }

        private int _GBXMLImportPriority;
        private string _adjacencySeparationTolerance;
        private string _adjacencyAngularTolerance;
        private bool _combineBlocksInStoreys;
        private bool _importGbxmlThermalProperties;
        private bool _allowOpenManifoldBuildingBlocks;
        private bool _importGbxmlBlockMode;
        private bool _importGbxmlShadeSurfaces;
        private bool _mergeCoPlanarGbxmlShadeSurfaces;
        private bool _mergeHVAC;
        private bool _mergeAssemblies;
        private bool _mergeComponentBlocks;
        private int _mergeOpeningOption;
        private Visibility _advancedTabVisibility;
        private bool _useBuildingElements;
        private ObservableCollection<string> _complexityTypes;

        /// <summary>
        /// The separator must be captured before any default that embeds it is built. Properties
        /// are then set after DataContext is assigned, so each change notification reaches the
        /// bindings. For example, a comma culture yields the default "0,500".
        /// </summary>
        public SettingsDialog()
        {
            _decimalSeparator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            InitializeComponent();
            DataContext = this;
            // Writes the field directly, so no notification is raised. The value matches the
            // field's default of 0 anyway.
            _GBXMLImportPriority = 0;
            AdjacencySeparationTolerance = "0" + _decimalSeparator + "500";
            AdjacencyAngularTolerance = "1" + _decimalSeparator + "0";
            CombineBlocksInStoreys = true;
            ImportGbxmlThermalProperties = true;
            AllowOpenManifoldBuildingBlocks = true;
            ImportGbxmlBlockMode = true;
            ImportGbxmlShadeSurfaces = true;
            MergeCoPlanarGbxmlShadeSurfaces = true;
            MergeAllowed = true;
            MergeHVAC = true;
            MergeAssemblies = true;
            MergeComponentBlocks = true;
            MergeOpeningOption = 0;
            UseBuildingElements = false;
            ComplexityTypes = new ObservableCollection<string> {
                "Simple",
                "Simple with shading surfaces",
                "Complex",
                "Complex with shading surfaces",
                "Complex with mullions and shading surfaces" };
            // Assigns the stored value back to itself. The setter's side effects are what matter
            // here: the settings are saved, ExportComplexity is synced and the combo box is
            // notified.
            ComplexitySelectedIndex = Properties.Settings.Default.Complexity;
        }

        /// <summary>
        /// If the folder or the file does not exist, nothing happens and the constructor defaults
        /// remain. The path is built with a backslash separator.
        /// </summary>
        public void Load(string folder) {
            var file = folder + @"\DBXMLSettings.xml";
            if (Directory.Exists(folder) && File.Exists(file)) {
                var doc = new XmlDocument();
                // A null resolver stops the document from fetching external DTDs or entities while
                // it loads.
                doc.XmlResolver = null;
                // Malformed XML throws here, and the exception is not caught in this method, so it
                // reaches the caller and leaves the properties unchanged.
                doc.Load(file);
                // Only grandchildren of the root are read, whatever their parent is named. The
                // same loop therefore handles both the SyraTix and Revit groups. Unknown names
                // are ignored. If a name appears twice, the last value wins.
                if (doc.DocumentElement != null)
                    foreach (XmlNode pn in doc.DocumentElement.ChildNodes)
                        foreach (XmlNode n in pn.ChildNodes) {
                            switch (n.Name) {
                                case "GBXMLImportPriority":
                                    int p;
                                    // If the text is not an integer, the previous value is kept.
                                    if (int.TryParse(n.InnerText, out p))
                                        GBXMLImportPriority = p - 1;
                                    break;
                                case "AdjacencySeparationTolerance":
                                    // Converts the file's "." to the current separator, so "0.5"
                                    // becomes "0,5" under a comma culture. Under a "." culture the
                                    // text is unchanged.
                                    AdjacencySeparationTolerance = n.InnerText.Replace(".", _decimalSeparator);
                                    break;
                                case "AdjacencyAngularTolerance":
                                    AdjacencyAngularTolerance = n.InnerText.Replace(".", _decimalSeparator);
                                    break;
                                case "CombineBlocksInStoreys":
                                    // The comparison is ordinal and case-sensitive, so only "True"
                                    // gives true. "true", "1" or an empty element all give false,
                                    // unlike a failed integer parse, which keeps the old value.
                                    CombineBlocksInStoreys = n.InnerText.Equals("True");
                                    break;
                                case "ImportGBXMLThermalProperties":
                                    ImportGbxmlThermalProperties = n.InnerText.Equals("True");
                                    break;
                                case "AllowOpenManifoldBuildingBlocks":
                                    AllowOpenManifoldBuildingBlocks = n.InnerText.Equals("True");
                                    break;
                                case "ImportGBXMLBlockMode":
                                    ImportGbxmlBlockMode = n.InnerText.Equals("True");
                                    break;
                                case "ImportGBXMLShadeSurfaces":
                                    ImportGbxmlShadeSurfaces = n.InnerText.Equals("True");
                                    break;
                                case "MergeCoPlanarGBXMLShadeSurfaces":
                                    MergeCoPlanarGbxmlShadeSurfaces = n.InnerText.Equals("True");
                                    break;
                                case "MergeAllowed":
                                    MergeAllowed = n.InnerText.Equals("True");
                                    break;
                                case "MergeHVAC":
                                    MergeHVAC = n.InnerText.Equals("True");
                                    break;
                                case "MergeAssemblies":
                                    MergeAssemblies = n.InnerText.Equals("True");
                                    break;
                                case "MergeComponentBlocks":
                                    MergeComponentBlocks = n.InnerText.Equals("True");
                                    break;
                                case "MergeOpeningOption":
                                    int m;
                                    if (int.TryParse(n.InnerText, out m))
                                        MergeOpeningOption = m - 1;
                                    break;
                                case "UseBuildingElements":
                                    // The same loop applies this element whichever group contains
                                    // it, although Save writes it under "Revit".
                                    UseBuildingElements = n.InnerText.Equals("True");
                                    break;
                            }
                        }
            }
        }
        
        /// <summary>
        /// Creates the folder if it is missing and overwrites any existing file.
        /// ComplexitySelectedIndex and AdvancedTabVisibility are not written, because complexity is
        /// persisted through application settings.
        /// </summary>
        public void Save(string folder)
        {
            // check we have somewhere to save the settings to
            if (!Directory.Exists(folder)) {
                Directory.CreateDirectory(folder);
            }
            
            // create a Xml document in memory
            var doc = new XmlDocument();
            // The root is named "Settings" and has two groups. Load ignores these names and reads
            // only the grandchildren of the root.
            var root = doc.AppendChild(doc.CreateElement("Settings"));
            
            var dBParent = root.AppendChild(doc.CreateElement("SyraTix"));
            // Adding 1 mirrors the subtraction in Load, so a value survives a save and reload
            // unchanged.
            dBParent.AppendChild(doc.CreateElement("GBXMLImportPriority")).InnerText = (GBXMLImportPriority + 1).ToString();
            // Converts back to "." so the file does not depend on the culture, for example "0,500"
            // becomes "0.500".
            dBParent.AppendChild(doc.CreateElement("AdjacencySeparationTolerance")).InnerText = AdjacencySeparationTolerance.Replace(_decimalSeparator, ".");
            dBParent.AppendChild(doc.CreateElement("AdjacencyAngularTolerance")).InnerText = AdjacencyAngularTolerance.Replace(_decimalSeparator, ".");
            dBParent.AppendChild(doc.CreateElement("CombineBlocksInStoreys")).InnerText = (CombineBlocksInStoreys) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("ImportGBXMLThermalProperties")).InnerText = (ImportGbxmlThermalProperties) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("AllowOpenManifoldBuildingBlocks")).InnerText = (AllowOpenManifoldBuildingBlocks) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("ImportGBXMLBlockMode")).InnerText = (ImportGbxmlBlockMode) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("ImportGBXMLShadeSurfaces")).InnerText = (ImportGbxmlShadeSurfaces) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("MergeCoPlanarGBXMLShadeSurfaces")).InnerText = (MergeCoPlanarGbxmlShadeSurfaces) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("MergeAllowed")).InnerText = (MergeAllowed) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("MergeHVAC")).InnerText = (MergeHVAC) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("MergeAssemblies")).InnerText = (MergeAssemblies) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("MergeComponentBlocks")).InnerText = (MergeComponentBlocks) ? "True" : "False";
            dBParent.AppendChild(doc.CreateElement("MergeOpeningOption")).InnerText = (MergeOpeningOption + 1).ToString();
            
            // The building-elements flag goes in its own "Revit" group, separate from the import
            // and merge options.
            var revitParent = root.AppendChild(doc.CreateElement("Revit"));
            revitParent.AppendChild(doc.CreateElement("UseBuildingElements")).InnerText = (UseBuildingElements) ? "True" : "False";

            // finally save document to specified location
            doc.Save(folder + @"\DBXMLSettings.xml");

        }
        
        public event PropertyChangedEventHandler PropertyChanged;
        [NotifyPropertyChangedInvocator]
        protected virtual void RaisePropertyChanged(string propertyName)
        {
            // Copying the handler to a local first means a subscriber removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and makes that call
            // return true.
            DialogResult = true;
        }
    }
}
