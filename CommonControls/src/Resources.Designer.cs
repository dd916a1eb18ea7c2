namespace CommonControls {
    using System;


    /// <summary>
    ///   En strikt skriven resursklass för att söka efter lokaliserade strängar osv.
    /// </summary>
    // Klassen har skapats automatiskt av StronglyTypedResourceBuilder
    // med hjälp av verktyget ResGen eller Visual Studio.
    // För att lägga till eller ta bort ett medlem, redigera .ResX-filen och kör sedan ResGen
    // med /str-alternativet eller skapa om ditt VS-projekt.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returnerar den cachelagrade ResourceManager-instansen som används av den här klassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("CommonControls.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Åsidosätter den aktuella trådens CurrentUICulture-egenskap för alla
        ///   resurssökningar med hjälp av den här strikt typade resursklassen.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Aborting....
        /// </summary>
        internal static string Aborting_Text {
            get {
                return ResourceManager.GetString("Aborting_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Cal. value.
        /// </summary>
        internal static string CalibrationValue_Text {
            get {
                return ResourceManager.GetString("CalibrationValue_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Channel.
        /// </summary>
        internal static string Channel_Text {
            get {
                return ResourceManager.GetString("Channel_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Click here to abort....
        /// </summary>
        internal static string ClickToAbort_Text {
            get {
                return ResourceManager.GetString("ClickToAbort_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Click to resume scanning....
        /// </summary>
        internal static string ClickToResumeScanning_Text {
            get {
                return ResourceManager.GetString("ClickToResumeScanning_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Connect.
        /// </summary>
        internal static string Connect_Text {
            get {
                return ResourceManager.GetString("Connect_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Connected.
        /// </summary>
        internal static string Connected_Text {
            get {
                return ResourceManager.GetString("Connected_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Connecting....
        /// </summary>
        internal static string Connecting_Text {
            get {
                return ResourceManager.GetString("Connecting_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Can&apos;t connect to the radar!.
        /// </summary>
        internal static string ConnectionError_Text {
            get {
                return ResourceManager.GetString("ConnectionError_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar No channel data exist..
        /// </summary>
        internal static string Error_NoChannelDataExist_Text {
            get {
                return ResourceManager.GetString("Error_NoChannelDataExist_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar No data exist. Open a swath and try again..
        /// </summary>
        internal static string Error_NoDataExist_OpenSwathAndTryAgain_Text {
            get {
                return ResourceManager.GetString("Error_NoDataExist_OpenSwathAndTryAgain_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar No receiver assigned to the view!.
        /// </summary>
        internal static string Error_NoReceiverAssignedToView_Text {
            get {
                return ResourceManager.GetString("Error_NoReceiverAssignedToView_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar One or more antenna connected to receivers have the none standard value. Do you want to set the standard value on all receivers..
        /// </summary>
        internal static string Error_NotAllAntennaHasValidTypeWithQuestion_Text {
            get {
                return ResourceManager.GetString("Error_NotAllAntennaHasValidTypeWithQuestion_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Find.
        /// </summary>
        internal static string Find_Text {
            get {
                return ResourceManager.GetString("Find_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Firmware.
        /// </summary>
        internal static string Firmware_Text {
            get {
                return ResourceManager.GetString("Firmware_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar FPGA version.
        /// </summary>
        internal static string FpgaVersion_Text {
            get {
                return ResourceManager.GetString("FpgaVersion_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Identify.
        /// </summary>
        internal static string IdentifyReceiver_Text {
            get {
                return ResourceManager.GetString("IdentifyReceiver_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar IpAddress.
        /// </summary>
        internal static string IpAddress_Text {
            get {
                return ResourceManager.GetString("IpAddress_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Master.
        /// </summary>
        internal static string Master_Text {
            get {
                return ResourceManager.GetString("Master_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Master antenna assignment.
        /// </summary>
        internal static string MasterAntennaAssignment_Text {
            get {
                return ResourceManager.GetString("MasterAntennaAssignment_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Mode.
        /// </summary>
        internal static string Mode_Text {
            get {
                return ResourceManager.GetString("Mode_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Name.
        /// </summary>
        internal static string Name_Text {
            get {
                return ResourceManager.GetString("Name_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar &lt;None&gt;.
        /// </summary>
        internal static string NoneTextWithSymbols_Text {
            get {
                return ResourceManager.GetString("NoneTextWithSymbols_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Receiver {0} has wrong type. Antenna ID is set to {1}. Which is wrong for a 250MHz GPR 7/400 antenna..
        /// </summary>
        internal static string ReceiverHasWrongId_WithCurrentValue_String {
            get {
                return ResourceManager.GetString("ReceiverHasWrongId_WithCurrentValue_String", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Samples.
        /// </summary>
        internal static string Samples_Text {
            get {
                return ResourceManager.GetString("Samples_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Sample value.
        /// </summary>
        internal static string SampleValue_Text {
            get {
                return ResourceManager.GetString("SampleValue_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Set Antenna Type.
        /// </summary>
        internal static string SetAntennaType_Text {
            get {
                return ResourceManager.GetString("SetAntennaType_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Show Advanced Columns.
        /// </summary>
        internal static string ShowAdvancedColumns_Text {
            get {
                return ResourceManager.GetString("ShowAdvancedColumns_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Slave.
        /// </summary>
        internal static string Slave_Text {
            get {
                return ResourceManager.GetString("Slave_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Trace.
        /// </summary>
        internal static string Trace_Text {
            get {
                return ResourceManager.GetString("Trace_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Söker efter en lokaliserad sträng som liknar Drag rubber to zoom or the zoom buttons. Selected options are {0}..
        /// </summary>
        internal static string ZoomInfo_String {
            get {
                return ResourceManager.GetString("ZoomInfo_String", resourceCulture);
            }
        }
    }
}
