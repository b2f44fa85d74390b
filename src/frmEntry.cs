/*
 * Edits one account record on a handheld: frmEntry_Load reads the row for
 * GlobalVars.iCurrentAccountID into six tab pages, and menuItemSave_Click validates the fields,
 * packs them into an AccountItemClass and writes them back through GlobalVars.dbi. A barcode
 * decoder and a camera are both opened in the constructor. Selecting the Camera tab disconnects
 * the decoder and connects the camera. Leaving that tab reverses this, and bCameraEnabled records
 * which of the two is connected. Hardware keys arrive in frmEntry_KeyDown: Print starts a barcode
 * scan, Enter saves a photo named from the account ID and a per-account sequence number, and Tab
 * toggles the camera light. The two reading boxes can be typed right to left, a mode kept in
 * Globals.bRtoLReading and stored in the Setting table.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using Microsoft.WindowsMobile.Samples.Location;
using HandHeldProducts.Embedded.Decoding;
using HandHeldProducts.Embedded.Camera;
using System.Runtime.InteropServices;
using System.IO;

namespace MesonCE
{
	/// <summary>
	/// The constructor must finish before Load because it fills lstResolution, which Load searches
	/// to restore the saved resolution. The Save and Back menu items and the Closed event are the
	/// three exits that release the decoder and camera.
	/// </summary>
	public class frmEntry : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemBack;
		private System.Windows.Forms.MenuItem menuItemSave;
		private System.Windows.Forms.TabControl tabXtra;
		private System.Windows.Forms.TabPage tabPageAccount;
		private System.Windows.Forms.TabPage tabPageMeter;
		private System.Windows.Forms.TabPage tabPageReading; 
		private System.Windows.Forms.TabPage tabPageFinish;
        private System.Windows.Forms.Label lblAccountSrv;
        private System.Windows.Forms.TextBox txtAcctSrv;
        private System.Windows.Forms.TextBox txtAddress1;
        private System.Windows.Forms.Label lblAddress;
        private System.Windows.Forms.Label lablName;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label lblNewSN;
        private System.Windows.Forms.Label lblOldSN;
        private System.Windows.Forms.TextBox txtOldSN;
        private System.Windows.Forms.TextBox txtNewAMR;
        private System.Windows.Forms.Label lblNewAMR;
        private System.Windows.Forms.Label lblOldAMR;
        private System.Windows.Forms.TextBox txtOldAMR;
        private System.Windows.Forms.TextBox txtNewSN;
        private System.Windows.Forms.Label lblResolution;
        private System.Windows.Forms.ListBox lstResolution;
        private System.Windows.Forms.TextBox txtNewReading;
        private System.Windows.Forms.Label lblNewReading;
        private System.Windows.Forms.Label lblOldReading;
        private System.Windows.Forms.TextBox txtOldReading;
        private System.Windows.Forms.Label lblDeviceType;
        private System.Windows.Forms.ListBox lstDeviceType;
        private System.Windows.Forms.TabPage tabCamera;
        /// <summary>
        /// Stays null if its constructor throws. Each later call on it is wrapped in try/catch, so
        /// a missing decoder only shows as a message box or is silently ignored.
        /// </summary>
        private DecodeAssembly oDecodeAssembly;
        /// <summary>
        /// Holds the Status column read in Load. When it equals 2, menuItemSave_Click leaves
        /// oOneAccount.iStatus as AccountItemClass sets it, and the Mark Complete box has no effect
        /// on the save.
        /// </summary>
        private int iPreviousStatus;
        /// <summary>
        /// Set true only after CameraEnable succeeds and cleared only after CameraDisable succeeds.
        /// ToggleLight and the three exit paths use it to decide whether the camera needs stopping.
        /// </summary>
        private bool bCameraEnabled;
        private System.Windows.Forms.TextBox txtSatellites;
        private System.Windows.Forms.Label labSatellites;
        private System.Windows.Forms.Button btnSetLatLong;
        private System.Windows.Forms.TextBox txtLatitude;
        private System.Windows.Forms.Label lblLatitude;
        private System.Windows.Forms.Label lblLongitude;
        private System.Windows.Forms.TextBox txtLongitude;
        private System.Windows.Forms.CheckBox chkMarkComplete;
        private System.Windows.Forms.TextBox txtNewRouteID;
        private System.Windows.Forms.Label lblNewRouteID;
        private System.Windows.Forms.TextBox txtOldRouteID;
        private System.Windows.Forms.Label lblOldRouteID;
        private System.Windows.Forms.PictureBox picImage;
        private System.Windows.Forms.Button btnSnap;
        private System.Windows.Forms.Button btnLight;
        private System.Windows.Forms.TextBox txtOldBillReading;
        private System.Windows.Forms.Button buttonCopyRoute;
        private CameraAssembly.StillImageCallback stillImageCallback;
        /// <summary>
        /// Created in the constructor inside a try, so it may be null. Every Dispose call on it is
        /// wrapped in an empty catch.
        /// </summary>
        CameraAssembly camera;
        private System.Windows.Forms.Button btnCopySN;
        private System.Windows.Forms.Button btnReadDirection;
        private System.Windows.Forms.TabPage tabExtra;
        private System.Windows.Forms.CheckBox checkBoxExtra05;
        private System.Windows.Forms.CheckBox checkBoxExtra04;
        private System.Windows.Forms.CheckBox checkBoxExtra03;
        private System.Windows.Forms.CheckBox checkBoxExtra02;
        private System.Windows.Forms.CheckBox checkBoxExtra01;
        private System.Windows.Forms.CheckBox checkBoxExtra06;
        private System.Windows.Forms.TextBox txtAddress2;

		/// <summary>
		/// P/Invoke into the Windows CE core library. The parameterless overload below passes -1,
		/// which plays the simple default beep.
		/// </summary>
		[DllImport("CoreDll.dll")]    
		public static extern void MessageBeep(int code);

		/// <summary>
		/// With disposing true, only the designer container is released. The decoder and camera are
		/// released by menuItemSave_Click, menuItemBack_Click and frmEntry_Closed instead.
		/// </summary>
		protected override void Dispose( bool disposing ) 
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Lays out the form at a 320x190 design size. The constructor later shrinks or moves
        /// controls from these values for other screen widths. Tabs are added in the order Account,
        /// Meter, Reading, Camera, Extra, Finish, and tabControl_SelectedIndexChanged treats index
        /// 3 as the Camera tab, so reordering them changes which page drives the camera.
        /// lstDeviceType's item order also matters: its SelectedIndex is saved as DeviceTypeID, and
        /// the decode handler selects entries by position. KeyPreview is set so the form sees
        /// Print, Enter and Tab before the focused control does.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItemBack = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.tabXtra = new System.Windows.Forms.TabControl();
            this.tabPageAccount = new System.Windows.Forms.TabPage();
            this.lblAccountSrv = new System.Windows.Forms.Label();
            this.txtAcctSrv = new System.Windows.Forms.TextBox();
            this.txtAddress1 = new System.Windows.Forms.TextBox();
            this.lblAddress = new System.Windows.Forms.Label();
            this.lablName = new System.Windows.Forms.Label();
            this.txtName = new System.Windows.Forms.TextBox();
            this.tabPageMeter = new System.Windows.Forms.TabPage();
            this.btnCopySN = new System.Windows.Forms.Button();
            this.lblDeviceType = new System.Windows.Forms.Label();
            this.lstDeviceType = new System.Windows.Forms.ListBox();
            this.txtNewAMR = new System.Windows.Forms.TextBox();
            this.lblNewAMR = new System.Windows.Forms.Label();
            this.lblOldAMR = new System.Windows.Forms.Label();
            this.txtOldAMR = new System.Windows.Forms.TextBox();
            this.txtNewSN = new System.Windows.Forms.TextBox();
            this.lblNewSN = new System.Windows.Forms.Label();
            this.lblOldSN = new System.Windows.Forms.Label();
            this.txtOldSN = new System.Windows.Forms.TextBox();
            this.tabPageReading = new System.Windows.Forms.TabPage();
            this.btnReadDirection = new System.Windows.Forms.Button();
            this.txtOldBillReading = new System.Windows.Forms.TextBox();
            this.lblResolution = new System.Windows.Forms.Label();
            this.lstResolution = new System.Windows.Forms.ListBox();
            this.txtNewReading = new System.Windows.Forms.TextBox();
            this.lblNewReading = new System.Windows.Forms.Label();
            this.lblOldReading = new System.Windows.Forms.Label();
            this.txtOldReading = new System.Windows.Forms.TextBox();
            this.tabCamera = new System.Windows.Forms.TabPage();
            this.btnSnap = new System.Windows.Forms.Button();
            this.btnLight = new System.Windows.Forms.Button();
            this.picImage = new System.Windows.Forms.PictureBox();
            this.tabExtra = new System.Windows.Forms.TabPage();
            this.checkBoxExtra06 = new System.Windows.Forms.CheckBox();
            this.checkBoxExtra05 = new System.Windows.Forms.CheckBox();
            this.checkBoxExtra04 = new System.Windows.Forms.CheckBox();
            this.checkBoxExtra03 = new System.Windows.Forms.CheckBox();
            this.checkBoxExtra02 = new System.Windows.Forms.CheckBox();
            this.checkBoxExtra01 = new System.Windows.Forms.CheckBox();
            this.tabPageFinish = new System.Windows.Forms.TabPage();
            this.buttonCopyRoute = new System.Windows.Forms.Button();
            this.txtSatellites = new System.Windows.Forms.TextBox();
            this.labSatellites = new System.Windows.Forms.Label();
            this.btnSetLatLong = new System.Windows.Forms.Button();
            this.txtLatitude = new System.Windows.Forms.TextBox();
            this.lblLatitude = new System.Windows.Forms.Label();
            this.lblLongitude = new System.Windows.Forms.Label();
            this.txtLongitude = new System.Windows.Forms.TextBox();
            this.chkMarkComplete = new System.Windows.Forms.CheckBox();
            this.txtNewRouteID = new System.Windows.Forms.TextBox();
            this.lblNewRouteID = new System.Windows.Forms.Label();
            this.txtOldRouteID = new System.Windows.Forms.TextBox();
            this.lblOldRouteID = new System.Windows.Forms.Label();
            this.txtAddress2 = new System.Windows.Forms.TextBox();
            this.tabXtra.SuspendLayout();
            this.tabPageAccount.SuspendLayout();
            this.tabPageMeter.SuspendLayout();
            this.tabPageReading.SuspendLayout();
            this.tabCamera.SuspendLayout();
            this.tabExtra.SuspendLayout();
            this.tabPageFinish.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItemBack);
            this.mainMenu1.MenuItems.Add(this.menuItemSave);
            // 
            // menuItemBack
            // 
            this.menuItemBack.Text = "Back";
            this.menuItemBack.Click += new System.EventHandler(this.menuItemBack_Click);
            // 
            // menuItemSave
            // 
            this.menuItemSave.Text = "Save";
            this.menuItemSave.Click += new System.EventHandler(this.menuItemSave_Click);
            // 
            // tabXtra
            // 
            this.tabXtra.Controls.Add(this.tabPageAccount);
            this.tabXtra.Controls.Add(this.tabPageMeter);
            this.tabXtra.Controls.Add(this.tabPageReading);
            this.tabXtra.Controls.Add(this.tabCamera);
            this.tabXtra.Controls.Add(this.tabExtra);
            this.tabXtra.Controls.Add(this.tabPageFinish);
            this.tabXtra.Location = new System.Drawing.Point(0, 0);
            this.tabXtra.Name = "tabXtra";
            this.tabXtra.SelectedIndex = 0;
            this.tabXtra.Size = new System.Drawing.Size(320, 190);
            this.tabXtra.TabIndex = 17;
            this.tabXtra.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabPageAccount
            // 
            this.tabPageAccount.Controls.Add(this.txtAddress2);
            this.tabPageAccount.Controls.Add(this.lblAccountSrv);
            this.tabPageAccount.Controls.Add(this.txtAcctSrv);
            this.tabPageAccount.Controls.Add(this.txtAddress1);
            this.tabPageAccount.Controls.Add(this.lblAddress);
            this.tabPageAccount.Controls.Add(this.lablName);
            this.tabPageAccount.Controls.Add(this.txtName);
            this.tabPageAccount.Location = new System.Drawing.Point(0, 0);
            this.tabPageAccount.Name = "tabPageAccount";
            this.tabPageAccount.Size = new System.Drawing.Size(320, 167);
            this.tabPageAccount.Text = "Account";
            this.tabPageAccount.Click += new System.EventHandler(this.tabPageAccount_Click);
            // 
            // lblAccountSrv
            // 
            this.lblAccountSrv.Location = new System.Drawing.Point(7, 101);
            this.lblAccountSrv.Name = "lblAccountSrv";
            this.lblAccountSrv.Size = new System.Drawing.Size(60, 20);
            this.lblAccountSrv.Text = "Acct/Srv#";
            // 
            // txtAcctSrv
            // 
            this.txtAcctSrv.Location = new System.Drawing.Point(69, 101);
            this.txtAcctSrv.Name = "txtAcctSrv";
            this.txtAcctSrv.ReadOnly = true;
            this.txtAcctSrv.Size = new System.Drawing.Size(230, 21);
            this.txtAcctSrv.TabIndex = 5;
            // 
            // txtAddress1
            // 
            this.txtAddress1.Location = new System.Drawing.Point(69, 34);
            this.txtAddress1.Name = "txtAddress1";
            this.txtAddress1.ReadOnly = true;
            this.txtAddress1.Size = new System.Drawing.Size(230, 21);
            this.txtAddress1.TabIndex = 4;
            // 
            // lblAddress
            // 
            this.lblAddress.Location = new System.Drawing.Point(7, 35);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(56, 20);
            this.lblAddress.Text = "Address:";
            // 
            // lablName
            // 
            this.lablName.Location = new System.Drawing.Point(7, 8);
            this.lablName.Name = "lablName";
            this.lablName.Size = new System.Drawing.Size(45, 20);
            this.lablName.Text = "Name:";
            // 
            // txtName
            // 
            this.txtName.Location = new System.Drawing.Point(69, 7);
            this.txtName.Name = "txtName";
            this.txtName.ReadOnly = true;
            this.txtName.Size = new System.Drawing.Size(230, 21);
            this.txtName.TabIndex = 0;
            // 
            // tabPageMeter
            // 
            this.tabPageMeter.Controls.Add(this.btnCopySN);
            this.tabPageMeter.Controls.Add(this.lblDeviceType);
            this.tabPageMeter.Controls.Add(this.lstDeviceType);
            this.tabPageMeter.Controls.Add(this.txtNewAMR);
            this.tabPageMeter.Controls.Add(this.lblNewAMR);
            this.tabPageMeter.Controls.Add(this.lblOldAMR);
            this.tabPageMeter.Controls.Add(this.txtOldAMR);
            this.tabPageMeter.Controls.Add(this.txtNewSN);
            this.tabPageMeter.Controls.Add(this.lblNewSN);
            this.tabPageMeter.Controls.Add(this.lblOldSN);
            this.tabPageMeter.Controls.Add(this.txtOldSN);
            this.tabPageMeter.Location = new System.Drawing.Point(0, 0);
            this.tabPageMeter.Name = "tabPageMeter";
            this.tabPageMeter.Size = new System.Drawing.Size(312, 164);
            this.tabPageMeter.Text = "Meter";
            // 
            // btnCopySN
            // 
            this.btnCopySN.Location = new System.Drawing.Point(80, 35);
            this.btnCopySN.Name = "btnCopySN";
            this.btnCopySN.Size = new System.Drawing.Size(33, 20);
            this.btnCopySN.TabIndex = 68;
            this.btnCopySN.Text = "Cp";
            this.btnCopySN.Click += new System.EventHandler(this.btnCopySN_Click);
            // 
            // lblDeviceType
            // 
            this.lblDeviceType.Location = new System.Drawing.Point(24, 115);
            this.lblDeviceType.Name = "lblDeviceType";
            this.lblDeviceType.Size = new System.Drawing.Size(84, 20);
            this.lblDeviceType.Text = "Device Type:";
            // 
            // lstDeviceType
            // 
            this.lstDeviceType.Items.Add("E=Eaton");
            this.lstDeviceType.Items.Add("Z=Orion (CE)");
            this.lstDeviceType.Items.Add("N=Orion(ME/SE)");
            this.lstDeviceType.Items.Add("J=Orion Cellular(J)");
            this.lstDeviceType.Items.Add("1=Itron 100W (11)");
            this.lstDeviceType.Items.Add("2=Itron 100G (12)");
            this.lstDeviceType.Items.Add("S=520M Pit");
            this.lstDeviceType.Items.Add("T=510M Inside");
            this.lstDeviceType.Items.Add("H=Hot Rod");
            this.lstDeviceType.Items.Add("R=R900");
            this.lstDeviceType.Items.Add("5=Itron 500G (27,28)");
            this.lstDeviceType.Location = new System.Drawing.Point(114, 115);
            this.lstDeviceType.Name = "lstDeviceType";
            this.lstDeviceType.Size = new System.Drawing.Size(114, 86);
            this.lstDeviceType.TabIndex = 13;
            // 
            // txtNewAMR
            // 
            this.txtNewAMR.Location = new System.Drawing.Point(114, 88);
            this.txtNewAMR.Name = "txtNewAMR";
            this.txtNewAMR.Size = new System.Drawing.Size(183, 21);
            this.txtNewAMR.TabIndex = 8;
            // 
            // lblNewAMR
            // 
            this.lblNewAMR.Location = new System.Drawing.Point(24, 88);
            this.lblNewAMR.Name = "lblNewAMR";
            this.lblNewAMR.Size = new System.Drawing.Size(84, 20);
            this.lblNewAMR.Text = "New AMR#:";
            // 
            // lblOldAMR
            // 
            this.lblOldAMR.Location = new System.Drawing.Point(24, 62);
            this.lblOldAMR.Name = "lblOldAMR";
            this.lblOldAMR.Size = new System.Drawing.Size(84, 20);
            this.lblOldAMR.Text = "Old AMR#:";
            // 
            // txtOldAMR
            // 
            this.txtOldAMR.Location = new System.Drawing.Point(114, 61);
            this.txtOldAMR.Name = "txtOldAMR";
            this.txtOldAMR.Size = new System.Drawing.Size(183, 21);
            this.txtOldAMR.TabIndex = 7;
            // 
            // txtNewSN
            // 
            this.txtNewSN.Location = new System.Drawing.Point(114, 34);
            this.txtNewSN.Name = "txtNewSN";
            this.txtNewSN.Size = new System.Drawing.Size(183, 21);
            this.txtNewSN.TabIndex = 4;
            // 
            // lblNewSN
            // 
            this.lblNewSN.Location = new System.Drawing.Point(24, 35);
            this.lblNewSN.Name = "lblNewSN";
            this.lblNewSN.Size = new System.Drawing.Size(69, 20);
            this.lblNewSN.Text = "New S/N:";
            // 
            // lblOldSN
            // 
            this.lblOldSN.Location = new System.Drawing.Point(24, 8);
            this.lblOldSN.Name = "lblOldSN";
            this.lblOldSN.Size = new System.Drawing.Size(55, 20);
            this.lblOldSN.Text = "Old S/N:";
            // 
            // txtOldSN
            // 
            this.txtOldSN.Location = new System.Drawing.Point(114, 7);
            this.txtOldSN.Name = "txtOldSN";
            this.txtOldSN.Size = new System.Drawing.Size(183, 21);
            this.txtOldSN.TabIndex = 0;
            // 
            // tabPageReading
            // 
            this.tabPageReading.Controls.Add(this.btnReadDirection);
            this.tabPageReading.Controls.Add(this.txtOldBillReading);
            this.tabPageReading.Controls.Add(this.lblResolution);
            this.tabPageReading.Controls.Add(this.lstResolution);
            this.tabPageReading.Controls.Add(this.txtNewReading);
            this.tabPageReading.Controls.Add(this.lblNewReading);
            this.tabPageReading.Controls.Add(this.lblOldReading);
            this.tabPageReading.Controls.Add(this.txtOldReading);
            this.tabPageReading.Location = new System.Drawing.Point(0, 0);
            this.tabPageReading.Name = "tabPageReading";
            this.tabPageReading.Size = new System.Drawing.Size(312, 164);
            this.tabPageReading.Text = "Reading";
            // 
            // btnReadDirection
            // 
            this.btnReadDirection.Location = new System.Drawing.Point(20, 61);
            this.btnReadDirection.Name = "btnReadDirection";
            this.btnReadDirection.Size = new System.Drawing.Size(53, 20);
            this.btnReadDirection.TabIndex = 61;
            this.btnReadDirection.Click += new System.EventHandler(this.btnReadDirection_Click);
            // 
            // txtOldBillReading
            // 
            this.txtOldBillReading.Location = new System.Drawing.Point(210, 7);
            this.txtOldBillReading.Name = "txtOldBillReading";
            this.txtOldBillReading.ReadOnly = true;
            this.txtOldBillReading.Size = new System.Drawing.Size(94, 21);
            this.txtOldBillReading.TabIndex = 18;
            // 
            // lblResolution
            // 
            this.lblResolution.Location = new System.Drawing.Point(20, 105);
            this.lblResolution.Name = "lblResolution";
            this.lblResolution.Size = new System.Drawing.Size(84, 20);
            this.lblResolution.Text = "Resolution:";
            this.lblResolution.Visible = false;
            // 
            // lstResolution
            // 
            this.lstResolution.Location = new System.Drawing.Point(110, 64);
            this.lstResolution.Name = "lstResolution";
            this.lstResolution.Size = new System.Drawing.Size(183, 100);
            this.lstResolution.TabIndex = 15;
            // 
            // txtNewReading
            // 
            this.txtNewReading.Location = new System.Drawing.Point(110, 38);
            this.txtNewReading.Name = "txtNewReading";
            this.txtNewReading.Size = new System.Drawing.Size(183, 21);
            this.txtNewReading.TabIndex = 12;
            this.txtNewReading.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtNewReading_KeyPress);
            // 
            // lblNewReading
            // 
            this.lblNewReading.Location = new System.Drawing.Point(20, 38);
            this.lblNewReading.Name = "lblNewReading";
            this.lblNewReading.Size = new System.Drawing.Size(84, 20);
            this.lblNewReading.Text = "New Reading:";
            // 
            // lblOldReading
            // 
            this.lblOldReading.Location = new System.Drawing.Point(20, 8);
            this.lblOldReading.Name = "lblOldReading";
            this.lblOldReading.Size = new System.Drawing.Size(84, 20);
            this.lblOldReading.Text = "Old Reading:";
            // 
            // txtOldReading
            // 
            this.txtOldReading.Location = new System.Drawing.Point(110, 7);
            this.txtOldReading.Name = "txtOldReading";
            this.txtOldReading.Size = new System.Drawing.Size(94, 21);
            this.txtOldReading.TabIndex = 11;
            this.txtOldReading.TextChanged += new System.EventHandler(this.txtOldReading_TextChanged);
            this.txtOldReading.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtOldReading_KeyPress);
            // 
            // tabCamera
            // 
            this.tabCamera.Controls.Add(this.btnSnap);
            this.tabCamera.Controls.Add(this.btnLight);
            this.tabCamera.Controls.Add(this.picImage);
            this.tabCamera.Location = new System.Drawing.Point(0, 0);
            this.tabCamera.Name = "tabCamera";
            this.tabCamera.Size = new System.Drawing.Size(312, 164);
            this.tabCamera.Text = "Camera";
            this.tabCamera.Click += new System.EventHandler(this.tabCamera_Click);
            // 
            // btnSnap
            // 
            this.btnSnap.Location = new System.Drawing.Point(117, 144);
            this.btnSnap.Name = "btnSnap";
            this.btnSnap.Size = new System.Drawing.Size(96, 20);
            this.btnSnap.TabIndex = 2;
            this.btnSnap.Text = "Snap (Enter)";
            this.btnSnap.Click += new System.EventHandler(this.btnSnap_Click_1);
            // 
            // btnLight
            // 
            this.btnLight.Location = new System.Drawing.Point(7, 144);
            this.btnLight.Name = "btnLight";
            this.btnLight.Size = new System.Drawing.Size(72, 20);
            this.btnLight.TabIndex = 1;
            this.btnLight.Text = "Light (tab)";
            this.btnLight.Click += new System.EventHandler(this.btnLight_Click);
            // 
            // picImage
            // 
            this.picImage.Location = new System.Drawing.Point(17, 3);
            this.picImage.Name = "picImage";
            this.picImage.Size = new System.Drawing.Size(196, 135);
            // 
            // tabExtra
            // 
            this.tabExtra.Controls.Add(this.checkBoxExtra06);
            this.tabExtra.Controls.Add(this.checkBoxExtra05);
            this.tabExtra.Controls.Add(this.checkBoxExtra04);
            this.tabExtra.Controls.Add(this.checkBoxExtra03);
            this.tabExtra.Controls.Add(this.checkBoxExtra02);
            this.tabExtra.Controls.Add(this.checkBoxExtra01);
            this.tabExtra.Location = new System.Drawing.Point(0, 0);
            this.tabExtra.Name = "tabExtra";
            this.tabExtra.Size = new System.Drawing.Size(312, 164);
            this.tabExtra.Text = "Extra";
            // 
            // checkBoxExtra06
            // 
            this.checkBoxExtra06.Location = new System.Drawing.Point(7, 133);
            this.checkBoxExtra06.Name = "checkBoxExtra06";
            this.checkBoxExtra06.Size = new System.Drawing.Size(145, 20);
            this.checkBoxExtra06.TabIndex = 5;
            this.checkBoxExtra06.Text = "Re-Setter";
            // 
            // checkBoxExtra05
            // 
            this.checkBoxExtra05.Location = new System.Drawing.Point(7, 107);
            this.checkBoxExtra05.Name = "checkBoxExtra05";
            this.checkBoxExtra05.Size = new System.Drawing.Size(145, 20);
            this.checkBoxExtra05.TabIndex = 4;
            this.checkBoxExtra05.Text = "Splice Endpoint";
            // 
            // checkBoxExtra04
            // 
            this.checkBoxExtra04.Location = new System.Drawing.Point(7, 81);
            this.checkBoxExtra04.Name = "checkBoxExtra04";
            this.checkBoxExtra04.Size = new System.Drawing.Size(145, 20);
            this.checkBoxExtra04.TabIndex = 3;
            this.checkBoxExtra04.Text = "Wiring-Complex";
            // 
            // checkBoxExtra03
            // 
            this.checkBoxExtra03.Location = new System.Drawing.Point(7, 55);
            this.checkBoxExtra03.Name = "checkBoxExtra03";
            this.checkBoxExtra03.Size = new System.Drawing.Size(145, 20);
            this.checkBoxExtra03.TabIndex = 2;
            this.checkBoxExtra03.Text = "Wiring-Simple";
            // 
            // checkBoxExtra02
            // 
            this.checkBoxExtra02.Location = new System.Drawing.Point(7, 29);
            this.checkBoxExtra02.Name = "checkBoxExtra02";
            this.checkBoxExtra02.Size = new System.Drawing.Size(145, 20);
            this.checkBoxExtra02.TabIndex = 1;
            this.checkBoxExtra02.Text = "Angle Valve Replace";
            // 
            // checkBoxExtra01
            // 
            this.checkBoxExtra01.Location = new System.Drawing.Point(7, 3);
            this.checkBoxExtra01.Name = "checkBoxExtra01";
            this.checkBoxExtra01.Size = new System.Drawing.Size(100, 20);
            this.checkBoxExtra01.TabIndex = 0;
            this.checkBoxExtra01.Text = "Excavation";
            // 
            // tabPageFinish
            // 
            this.tabPageFinish.Controls.Add(this.buttonCopyRoute);
            this.tabPageFinish.Controls.Add(this.txtSatellites);
            this.tabPageFinish.Controls.Add(this.labSatellites);
            this.tabPageFinish.Controls.Add(this.btnSetLatLong);
            this.tabPageFinish.Controls.Add(this.txtLatitude);
            this.tabPageFinish.Controls.Add(this.lblLatitude);
            this.tabPageFinish.Controls.Add(this.lblLongitude);
            this.tabPageFinish.Controls.Add(this.txtLongitude);
            this.tabPageFinish.Controls.Add(this.chkMarkComplete);
            this.tabPageFinish.Controls.Add(this.txtNewRouteID);
            this.tabPageFinish.Controls.Add(this.lblNewRouteID);
            this.tabPageFinish.Controls.Add(this.txtOldRouteID);
            this.tabPageFinish.Controls.Add(this.lblOldRouteID);
            this.tabPageFinish.Location = new System.Drawing.Point(0, 0);
            this.tabPageFinish.Name = "tabPageFinish";
            this.tabPageFinish.Size = new System.Drawing.Size(312, 164);
            this.tabPageFinish.Text = "Finish";
            this.tabPageFinish.Click += new System.EventHandler(this.tabPageFinish_Click);
            // 
            // buttonCopyRoute
            // 
            this.buttonCopyRoute.Location = new System.Drawing.Point(191, 34);
            this.buttonCopyRoute.Name = "buttonCopyRoute";
            this.buttonCopyRoute.Size = new System.Drawing.Size(45, 20);
            this.buttonCopyRoute.TabIndex = 67;
            this.buttonCopyRoute.Text = "Copy";
            this.buttonCopyRoute.Click += new System.EventHandler(this.buttonCopyRoute_Click);
            // 
            // txtSatellites
            // 
            this.txtSatellites.Location = new System.Drawing.Point(125, 114);
            this.txtSatellites.Name = "txtSatellites";
            this.txtSatellites.ReadOnly = true;
            this.txtSatellites.Size = new System.Drawing.Size(41, 21);
            this.txtSatellites.TabIndex = 61;
            // 
            // labSatellites
            // 
            this.labSatellites.Location = new System.Drawing.Point(19, 117);
            this.labSatellites.Name = "labSatellites";
            this.labSatellites.Size = new System.Drawing.Size(84, 20);
            this.labSatellites.Text = "#Satellites:";
            // 
            // btnSetLatLong
            // 
            this.btnSetLatLong.Location = new System.Drawing.Point(172, 114);
            this.btnSetLatLong.Name = "btnSetLatLong";
            this.btnSetLatLong.Size = new System.Drawing.Size(53, 20);
            this.btnSetLatLong.TabIndex = 60;
            this.btnSetLatLong.Text = "GPS";
            this.btnSetLatLong.Click += new System.EventHandler(this.btnSetLatLong_Click);
            // 
            // txtLatitude
            // 
            this.txtLatitude.Location = new System.Drawing.Point(125, 61);
            this.txtLatitude.Name = "txtLatitude";
            this.txtLatitude.Size = new System.Drawing.Size(100, 21);
            this.txtLatitude.TabIndex = 59;
            // 
            // lblLatitude
            // 
            this.lblLatitude.Location = new System.Drawing.Point(19, 62);
            this.lblLatitude.Name = "lblLatitude";
            this.lblLatitude.Size = new System.Drawing.Size(100, 20);
            this.lblLatitude.Text = "Latitude:";
            // 
            // lblLongitude
            // 
            this.lblLongitude.Location = new System.Drawing.Point(19, 88);
            this.lblLongitude.Name = "lblLongitude";
            this.lblLongitude.Size = new System.Drawing.Size(84, 20);
            this.lblLongitude.Text = "Longitude:";
            // 
            // txtLongitude
            // 
            this.txtLongitude.Location = new System.Drawing.Point(125, 88);
            this.txtLongitude.Name = "txtLongitude";
            this.txtLongitude.Size = new System.Drawing.Size(100, 21);
            this.txtLongitude.TabIndex = 58;
            // 
            // chkMarkComplete
            // 
            this.chkMarkComplete.Location = new System.Drawing.Point(19, 141);
            this.chkMarkComplete.Name = "chkMarkComplete";
            this.chkMarkComplete.Size = new System.Drawing.Size(113, 20);
            this.chkMarkComplete.TabIndex = 57;
            this.chkMarkComplete.Text = "Mark Complete";
            // 
            // txtNewRouteID
            // 
            this.txtNewRouteID.Location = new System.Drawing.Point(125, 34);
            this.txtNewRouteID.Name = "txtNewRouteID";
            this.txtNewRouteID.Size = new System.Drawing.Size(60, 21);
            this.txtNewRouteID.TabIndex = 56;
            // 
            // lblNewRouteID
            // 
            this.lblNewRouteID.Location = new System.Drawing.Point(19, 34);
            this.lblNewRouteID.Name = "lblNewRouteID";
            this.lblNewRouteID.Size = new System.Drawing.Size(100, 20);
            this.lblNewRouteID.Text = "New Route ID:";
            // 
            // txtOldRouteID
            // 
            this.txtOldRouteID.Location = new System.Drawing.Point(125, 3);
            this.txtOldRouteID.Name = "txtOldRouteID";
            this.txtOldRouteID.ReadOnly = true;
            this.txtOldRouteID.Size = new System.Drawing.Size(60, 21);
            this.txtOldRouteID.TabIndex = 55;
            // 
            // lblOldRouteID
            // 
            this.lblOldRouteID.Location = new System.Drawing.Point(19, 4);
            this.lblOldRouteID.Name = "lblOldRouteID";
            this.lblOldRouteID.Size = new System.Drawing.Size(84, 20);
            this.lblOldRouteID.Text = "Old Route ID:";
            // 
            // txtAddress2
            // 
            this.txtAddress2.Location = new System.Drawing.Point(69, 58);
            this.txtAddress2.Name = "txtAddress2";
            this.txtAddress2.ReadOnly = true;
            this.txtAddress2.Size = new System.Drawing.Size(230, 21);
            this.txtAddress2.TabIndex = 8;
            // 
            // frmEntry
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(320, 190);
            this.ControlBox = false;
            this.Controls.Add(this.tabXtra);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.Name = "frmEntry";
            this.Text = "Entry";
            this.Load += new System.EventHandler(this.frmEntry_Load);
            this.Closed += new System.EventHandler(this.frmEntry_Closed);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmEntry_KeyUp);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.frmEntry_KeyDown);
            this.tabXtra.ResumeLayout(false);
            this.tabPageAccount.ResumeLayout(false);
            this.tabPageMeter.ResumeLayout(false);
            this.tabPageReading.ResumeLayout(false);
            this.tabCamera.ResumeLayout(false);
            this.tabExtra.ResumeLayout(false);
            this.tabPageFinish.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Order matters here. InitializeComponent must run first because everything after it
        /// touches controls. The decoder and the camera each get their own try, so either one
        /// failing still leaves the other and the form usable. PopulateMeterModelList has to run
        /// before Load so that saved resolution IDs can be matched.
        /// </summary>
        public frmEntry()
        {
            InitializeComponent();
            try
            {
                // enable the scan feature for HHP-S devices
                oDecodeAssembly = new DecodeAssembly();
                // Successful and failed scans are both delivered to oDecodeAssembly_DecodeEvent.
                oDecodeAssembly.DecodeEvent += new DecodeAssembly.DecodeEventHandler(oDecodeAssembly_DecodeEvent);
                // Code 128 / EAN-128 is explicitly switched on so these labels decode.
                oDecodeAssembly.EnableSymbology(SymbologyConfigurator.Symbologies.Code128Ean128, true);
            }
            catch { }
            try
            {
                // also enable the camera for HHP-S devices
                camera = new CameraAssembly();
                // Camera events only reach camera_CameraEvent, which reads the task code and does
                // nothing else with it.
                camera.CameraEvent += new CameraAssembly.CameraEventHandler(camera_CameraEvent);
            }
            catch { }
            // The caption shows the reading direction in force when the form opens.
            // btnReadDirection_Click flips the mode and rewrites the caption.
            if (Globals.bRtoLReading)
            {
                btnReadDirection.Text = "R to L";
            }
            else
            {
                btnReadDirection.Text = "L to R";
            }

            // modify the design for 240 x 320 versus 800 x 480
            if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width == 240)
            {                
                // Layout for a 240-wide screen, derived from the InitializeComponent values. For
                // example, the 230-wide account boxes become 150 and the 183-wide meter boxes
                // become 103.
                this.Size = new System.Drawing.Size(240, 300);
                this.tabXtra.Size = new System.Drawing.Size(240, 265);
                this.txtName.Size = new System.Drawing.Size(this.txtName.Size.Width - 80, this.txtName.Size.Height);
                this.txtAddress1.Size = new System.Drawing.Size(this.txtAddress1.Size.Width - 80, this.txtAddress1.Size.Height);
                this.txtAddress2.Size = new System.Drawing.Size(this.txtAddress2.Size.Width - 80, this.txtAddress2.Size.Height);
                this.txtAcctSrv.Size = new System.Drawing.Size(this.txtAcctSrv.Size.Width - 80, this.txtAcctSrv.Size.Height);
                this.txtOldSN.Size = new System.Drawing.Size(this.txtOldSN.Size.Width - 80, this.txtOldSN.Size.Height);
                this.txtNewSN.Size = new System.Drawing.Size(this.txtNewSN.Size.Width - 80, this.txtNewSN.Size.Height);
                this.txtOldAMR.Size = new System.Drawing.Size(this.txtOldAMR.Size.Width - 80, this.txtOldAMR.Size.Height);
                this.txtNewAMR.Size = new System.Drawing.Size(this.txtNewAMR.Size.Width - 80, this.txtNewAMR.Size.Height);
                this.txtOldReading.Size = new System.Drawing.Size(this.txtOldReading.Size.Width - 40, this.txtOldReading.Size.Height);
                // The bill-reading box moves left by the same 40 that the old-reading box lost.
                // The old box then ends at 110+54=164 and the bill box starts at 170, keeping the
                // gap between them.
                this.txtOldBillReading.Location = new System.Drawing.Point(this.txtOldBillReading.Location.X - 40, this.txtOldBillReading.Location.Y);
                this.txtOldBillReading.Size = new System.Drawing.Size(this.txtOldBillReading.Size.Width - 40, this.txtOldReading.Size.Height);
                this.txtNewReading.Size = new System.Drawing.Size(this.txtNewReading.Size.Width - 80, this.txtNewReading.Size.Height);
                // Moves the resolution list from X 110, Y 64 to X 5, Y 84 and grows it from
                // 183x100 to 213x160, so it uses the full width below the reading boxes.
                this.lstResolution.Location = new System.Drawing.Point(this.lstResolution.Location.X - 105, this.lstResolution.Location.Y + 20);
                this.lstResolution.Size = new System.Drawing.Size(this.lstResolution.Size.Width + 30, this.lstResolution.Size.Height + 60);
                this.picImage.Size = new System.Drawing.Size(this.picImage.Size.Width + 30, this.picImage.Size.Height + 60);
            }
            // This check is independent of the 240 check. Any other width, such as 320, keeps the
            // design layout unchanged.
            if (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width == 480)
            {
                this.Size = new System.Drawing.Size(480, 600);
                this.tabXtra.Size = new System.Drawing.Size(480, 520);
                this.txtName.Size = new System.Drawing.Size(this.txtName.Size.Width - 130, this.txtName.Size.Height);
                this.txtAddress1.Size = new System.Drawing.Size(this.txtAddress1.Size.Width - 130, this.txtAddress1.Size.Height);
                this.txtAddress2.Size = new System.Drawing.Size(this.txtAddress2.Size.Width - 130, this.txtAddress2.Size.Height);
                this.txtAcctSrv.Size = new System.Drawing.Size(this.txtAcctSrv.Size.Width - 130, this.txtAcctSrv.Size.Height);
                this.txtOldSN.Size = new System.Drawing.Size(this.txtOldSN.Size.Width - 160, this.txtOldSN.Size.Height);
                this.txtNewSN.Size = new System.Drawing.Size(this.txtNewSN.Size.Width - 160, this.txtNewSN.Size.Height);
                this.txtOldAMR.Size = new System.Drawing.Size(this.txtOldAMR.Size.Width - 160, this.txtOldAMR.Size.Height);
                this.txtNewAMR.Size = new System.Drawing.Size(this.txtNewAMR.Size.Width - 160, this.txtNewAMR.Size.Height);
                this.lstDeviceType.Size = new System.Drawing.Size(this.lstDeviceType.Size.Width, this.lstDeviceType.Size.Height + 100);
                this.lstResolution.Location = new System.Drawing.Point(this.lstResolution.Location.X - 210, this.lstResolution.Location.Y + 40);
                this.txtOldReading.Size = new System.Drawing.Size(this.txtOldReading.Size.Width - 80, this.txtOldReading.Size.Height);
                this.txtOldBillReading.Size = new System.Drawing.Size(this.txtOldBillReading.Size.Width - 80, this.txtOldBillReading.Size.Height);
                this.txtOldBillReading.Location = new System.Drawing.Point(this.txtOldBillReading.Location.X - 80, this.txtOldBillReading.Location.Y);
                this.txtNewReading.Size = new System.Drawing.Size(this.txtNewReading.Size.Width - 160, this.txtNewReading.Size.Height);
                // This is the second adjustment of lstResolution in this block. Combined with the
                // earlier one, the list moves 200 left and 50 down from its design position.
                this.lstResolution.Location = new System.Drawing.Point(this.lstResolution.Location.X + 10, this.lstResolution.Location.Y + 10);
                this.lstResolution.Size = new System.Drawing.Size(this.lstResolution.Size.Width + 60, this.lstResolution.Size.Height + 120);
                this.picImage.Size = new System.Drawing.Size(this.picImage.Size.Width + 40, this.picImage.Size.Height + 90);
                // Both camera buttons drop 90, the same amount picImage grew in height, so they
                // stay below the preview.
                this.btnLight.Location = new System.Drawing.Point(this.btnLight.Location.X + 20, this.btnLight.Location.Y + 90);
                this.btnSnap.Location = new System.Drawing.Point(this.btnSnap.Location.X + 20, this.btnSnap.Location.Y + 90);
            }
            // populate meter model drop down
            PopulateMeterModelList();
            // Initial values only. Load overwrites iPreviousStatus from the database. The camera
            // stays disconnected until the Camera tab is selected.
            iPreviousStatus = 0;
            bCameraEnabled = false;
        }

        /// <summary>
        /// Called at the end of SnapImage, so a beep follows each snapshot attempt.
        /// </summary>
        public static void MessageBeep()
        {
            MessageBeep(-1);
        }

        /// <summary>
        /// Handles one scan result. The decoded text is cut at its first comma. If New S/N is empty
        /// it goes there. Otherwise it is treated as an AMR code, and its length and leading
        /// characters pick a device type entry and the part kept as New AMR. Errors are reported in
        /// a message box, and the KeyDown handler that was removed when the scan started is
        /// attached again, except on a plain cancel.
        /// </summary>
        private void oDecodeAssembly_DecodeEvent(object sender, DecodeAssembly.DecodeEventArgs e)
        {
            try
            {
                if (e.ResultCode == DecodeAssembly.ResultCodes.SuccessNotification)
                {
                    string sNew, sDevice;
                    string sTemp = e.Message;
                    // Drops everything from the first comma on, so "A123,XYZ" becomes "A123". A
                    // message without a comma is kept whole.
                    Int16 iLeft = (Int16)sTemp.IndexOf(",");
                    if (iLeft > -1)
                    {
                        sTemp = sTemp.Substring(0, iLeft);
                    }
                    // The first good scan fills an empty New S/N. Every later scan falls to the
                    // AMR branch, even if it is really another serial number.
                    if (txtNewSN.Text.Length == 0)
                    {
                        txtNewSN.Text = sTemp;
                    }
                    else
                    {
                        sNew = "";
                        sDevice = "";
                        // Once New S/N is filled, a code of zero or one character changes no
                        // field, although the success sound below still plays.
                        if (sTemp.Length > 1)
                        {
                            sNew = sTemp.Substring(0, 1);
                            // sNew is the first character and sDevice the first two. The length
                            // checks below each test one exact length, so at most one of them
                            // applies.
                            sDevice = sTemp.Substring(0, 2);
                            // For 8-character codes a leading 7 or 8 selects index 1 and a
                            // leading 3 selects index 2. Any other first digit keeps the current
                            // device type but still fills the AMR.
                            if (sTemp.Length == 8)
                            {
                                switch (sNew)
                                {
                                    case "7":
                                        lstDeviceType.SelectedIndex = 1;
                                        break;
                                    case "8":
                                        lstDeviceType.SelectedIndex = 1;
                                        break;
                                    case "3":
                                        lstDeviceType.SelectedIndex = 2;
                                        break;
                                }
                                txtNewAMR.Text = sTemp;
                            }
                            // Ten characters with prefix 01 keep the whole code. Prefix 11 or 12
                            // drops the two-character prefix: "1212345678" selects the sixth entry
                            // and stores "12345678". Any other prefix sets nothing here and leaves
                            // the fallback below to act.
                            if (sTemp.Length == 10)
                            {
                                switch (sDevice)
                                {
                                    case "01":
                                        lstDeviceType.SelectedIndex = 10;
                                        txtNewAMR.Text = sTemp;
                                        break;
                                    case "11":
                                        lstDeviceType.SelectedIndex = 4;
                                        txtNewAMR.Text = sTemp.Substring(2);
                                        break;
                                    case "12":
                                        lstDeviceType.SelectedIndex = 5;
                                        txtNewAMR.Text = sTemp.Substring(2);
                                        break;
                                }
                            }
                            // Twelve-character codes always lose their first two characters, so
                            // "27ABCDEFGHIJ" stores "ABCDEFGHIJ". Only prefixes 27 and 28 change
                            // the device type, to the eleventh entry.
                            if (sTemp.Length == 12)
                            {
                                switch (sDevice)
                                {
                                    case "27":
                                    case "28":
                                        lstDeviceType.SelectedIndex = 10;
                                        break;
                                }
                                txtNewAMR.Text = sTemp.Substring(2);
                            }
                            // Twenty-six-character codes select the first entry and keep the ten
                            // characters at positions 16 to 25.
                            if (sTemp.Length == 26)
                            {
                                lstDeviceType.SelectedIndex = 0;
                                txtNewAMR.Text = sTemp.Substring(16, 10);
                            }
                            // Used only when no length rule wrote an AMR and the box is still
                            // empty, for example a 9-character code. If the box already held a
                            // value from Load or an earlier scan, an unmatched code leaves that
                            // value as it was.
                            if (txtNewAMR.Text.Length == 0)
                            {
                                txtNewAMR.Text = sTemp;
                            }
                        }
                    }
                    // Played for every successful decode, whichever field received the text.
                    oDecodeAssembly.Sound.Play(HandHeldProducts.Embedded.Hardware.Sound.SoundTypes.Success);
                }
                else // error occurred
                {
                    // handle the standard module specified exceptions first
                    if (e.DecodeException != null)
                    {
                        // A timeout gets its own message. A plain cancel returns at once without a
                        // message and without re-attaching KeyDown, leaving that to
                        // frmEntry_KeyUp.
                        switch (e.DecodeException.ResultCode)
                        {
                            case DecodeAssembly.ResultCodes.TaskCancelled:
                                MessageBox.Show("Scan Timeout Exceeded");
                                break;

                            case DecodeAssembly.ResultCodes.Cancelled:
                                return;

                            default:
                                MessageBox.Show(e.DecodeException.Message);
                                break;
                        }
                    }
                    // now handle some of the common application specific errors (all errors caught by default in application)
                    else
                    {
                        MessageBox.Show(e.Exception.Message);
                    }
                    // Re-subscribes the handler that frmEntry_KeyDown removed before starting the
                    // scan, so the hardware keys respond again after an error.
                    KeyDown += new KeyEventHandler(frmEntry_KeyDown); // re-attach the event
                }
            }
            catch (Exception e1)
            {
                // Catches anything thrown while filling the boxes or selecting list entries, and
                // shows it rather than letting it escape the event.
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Each recognised key removes this handler before acting, so repeated KeyDown events while
        /// the key is held cannot start another scan, snap or light toggle. frmEntry_KeyUp or the
        /// decode error path attaches it again. Other keys pass through to the focused control.
        /// </summary>
        private void frmEntry_KeyDown
            (
                object sender,
                KeyEventArgs e
            )
        {
            try
            {
                // assigning the scan button to be the side scan button
                if (e.KeyCode == Keys.Print)
                {
                    // disable the keypad scan key
                    KeyDown -= new KeyEventHandler(frmEntry_KeyDown);
                    // Starts a scan. The decoded text or the error arrives later through
                    // oDecodeAssembly_DecodeEvent. If the decoder is null, the resulting exception
                    // is shown by the catch below.
                    oDecodeAssembly.ScanBarcode();
                    // Marking the key handled stops the focused control from also acting on it.
                    e.Handled = true;
                }
                if (e.KeyCode == Keys.Enter)
                {
                    // disable the keypad scan key
                    KeyDown -= new KeyEventHandler(frmEntry_KeyDown);
                    // SnapImage returns a success flag, which is not needed here because it
                    // reports its own failures in message boxes.
                    SnapImage();
                    e.Handled = true;
                }
                if (e.KeyCode == Keys.Tab)
                {
                    // disable the keypad scan key
                    KeyDown -= new KeyEventHandler(frmEntry_KeyDown);
                    // ToggleLight does nothing unless the camera is connected, so Tab on other
                    // tabs only detaches and re-attaches this handler.
                    ToggleLight();
                    e.Handled = true;
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
        }

        /// <summary>
        /// Releasing Print cancels any scan still running, so a scan lasts only as long as the key
        /// is held. Releasing Enter or Tab restores KeyDown for the next press.
        /// </summary>
        private void frmEntry_KeyUp
            (
                object sender,
                KeyEventArgs e
            )
        {
            try
            {
                // assigning the scan button to be the side scan button
                if (e.KeyCode == Keys.Print)
                {
                    // Cancelling while no scan is running may throw. The catch then shows the
                    // message, and the re-attach lines after it are skipped for that release.
                    oDecodeAssembly.CancelScanBarcode();
                    // re-enable the keypad scan key, once even if a failed scan already did
                    KeyDown -= new KeyEventHandler(frmEntry_KeyDown);
                    KeyDown += new KeyEventHandler(frmEntry_KeyDown);
                    e.Handled = true;
                }
            }
            catch (Exception e1)
            {
                MessageBox.Show(e1.Message);
            }
            try
            {
                if ((e.KeyCode == Keys.Enter) || (e.KeyCode == Keys.Tab))
                {
                    // re-enable the keypad scan key
                    KeyDown += new KeyEventHandler(frmEntry_KeyDown);
                    e.Handled = true;
                }
            }
            catch (Exception e2)
            {
                MessageBox.Show(e2.Message);
            }
        }

        /// <summary>
        /// Desktop Windows Forms takes Tab as a dialog key that moves the focus before KeyDown is
        /// raised. Leaving it unhandled here lets Tab reach frmEntry_KeyDown, as on the handheld.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Tab)
            {
                return false;
            }
            // Every key other than Tab keeps the default dialog handling, such as arrow-key focus
            // movement.
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Fills lstResolution with entries of the form "Descr|Code|ID". ID is the Config UniqueID,
        /// or a position number if the query fails. The third field is what
        /// SetMeterModelSelectedFromIndex matches and what menuItemSave_Click stores, so this
        /// format has to stay in step with those two methods. A description containing '|' would
        /// shift the fields.
        /// </summary>
        public void PopulateMeterModelList()
        {
            string sTable = "Config";
            // Only non-deleted Config rows whose ConfigID equals Globals.iConfigIDMeterResolution
            // are listed.
            string sCriteria = " ConfigID = " + Globals.iConfigIDMeterResolution + " and Deleted = 0";
            string sColumns = "UniqueID, Code, ConfigID, Descr, Long1, UniqueID";
            SqlCeDataReader oDataReader = null;
            string sSQL = "";
            int iCount = 0;
            int hr = 0;

            // A successful query with no matching rows leaves the list empty. The fallback below
            // runs only when the query call itself reports failure.
            if (GlobalVars.dbi.SelectReturnReader(sTable, sCriteria, sColumns, ref oDataReader, ref sSQL, ref hr))
            {
                while (oDataReader.Read())
                {
                    iCount++;
                    // For example, Descr "5/8", Code "A" and UniqueID 42 produce the item
                    // "5/8|A|42".
                    lstResolution.Items.Add(oDataReader["Descr"].ToString() + "|" + oDataReader["Code"].ToString() + "|" + oDataReader["UniqueID"].ToString());
                }
                oDataReader.Close();
                oDataReader.Dispose();
            }
            else
            {
                foreach (KeyValuePair<string, string> pair in Globals.dMeterModel)
                {
                    // Here the third field is the entry's 0-based position in Globals.dMeterModel,
                    // so the third pair gets "2". That number is what a save stores and what Load
                    // later matches.
                    lstResolution.Items.Add(pair.Value + "|" + pair.Key + "|" + iCount.ToString());
                    iCount++;
                }
            }
        }

        /// <summary>
        /// Returns the position in Globals.dMeterModel whose key equals the selected item's Code
        /// field. It returns -1 when nothing is selected or no key matches. The loop does not stop
        /// at a match, so if several keys matched, the last one would win.
        /// </summary>
        public int FindIndexofMeterModelList()
        {
            int iResult = -1;
            if (lstResolution.SelectedIndex < 0)
            {
                return iResult;
            }
            int iMeterIndex = 0;

            String sdisplay = (String)lstResolution.SelectedItem;
            String[] sParts = sdisplay.Split('|');
            // The Code field sits between the first and second '|' of the item text built by
            // PopulateMeterModelList.
            String sMeterCode = sParts[1];

            iMeterIndex = 0;
            foreach (KeyValuePair<string, string> pair in Globals.dMeterModel)
            {
                if (pair.Key == sMeterCode)
                {
                    iResult = iMeterIndex;
                }
                iMeterIndex++;
            }
            return iResult;
        }

        /// <summary>
        /// Selects the list item whose third field equals iUniqueID. A field that does not parse
        /// counts as 0, so iUniqueID 0 can match such items. With no match the current selection is
        /// left as it is, and with several matches the last one ends up selected. Load passes -1
        /// for an unreadable column, which matches no item with a non-negative ID.
        /// </summary>
        public void SetMeterModelSelectedFromIndex(int iUniqueID)
        {
            int i;
            int iCurMeterID = 0;
            for (i = 0; i < lstResolution.Items.Count; i++)
            {
                String sdisplay = (String)lstResolution.Items[i];
                String[] sParts = sdisplay.Split('|');
                try
                {
                    iCurMeterID = Convert.ToInt32(sParts[2]);
                }
                catch
                {
                    iCurMeterID = 0;
                }
                if (iCurMeterID == iUniqueID)
                {
                    lstResolution.SelectedIndex = i;
                }
            }
        }

        private void label1_ParentChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Appends one message line per problem to sErrMessage, separated by newlines, and returns
        /// false if the string is non-empty at the end. Because it appends to what the caller
        /// passed, the caller must pass "". For example, an empty New Reading plus no resolution
        /// gives "New Reading required.\nResolution required." Device type, latitude and longitude
        /// are not checked.
        /// </summary>
        private bool ValidateFields(ref string sErrMessage)
        {
            if (txtNewReading.Text.Length == 0)
            {
                if (sErrMessage.Length > 0) 
                {
                    sErrMessage = sErrMessage + "\n";
                }
                sErrMessage = sErrMessage + "New Reading required.";
            }
            else
            {
                try
                {
                    // Only the parse matters. Text such as "12a" fails, and so does a value beyond
                    // the Int32 range such as "99999999999" through OverflowException. A signed
                    // value like "-5" passes.
                    int iTest = Convert.ToInt32(txtNewReading.Text);
                }
                catch
                {
                    if (sErrMessage.Length > 0)
                    {
                        sErrMessage = sErrMessage + "\n";
                    }
                    sErrMessage = sErrMessage + "New Reading is invalid.";
                }
            }
            if (txtOldReading.Text.Length == 0)
            {
                if (sErrMessage.Length > 0)
                {
                    sErrMessage = sErrMessage + "\n";
                }
                sErrMessage = sErrMessage + "Old Reading required.";
            }
            else
            {
                try
                {
                    int iTest = Convert.ToInt32(txtOldReading.Text);
                }
                catch
                {
                    if (sErrMessage.Length > 0)
                    {
                        sErrMessage = sErrMessage + "\n";
                    }
                    sErrMessage = sErrMessage + "Old Reading is invalid.";
                }
            }
            if (txtNewAMR.Text.Length == 0)
            {
                if (sErrMessage.Length > 0)
                {
                    sErrMessage = sErrMessage + "\n";
                }
                sErrMessage = sErrMessage + "New AMR required.";
            }
            if (txtNewSN.Text.Length == 0)
            {
                if (sErrMessage.Length > 0)
                {
                    sErrMessage = sErrMessage + "\n";
                }
                sErrMessage = sErrMessage + "New Serial# required.";
            }
            if (txtNewRouteID.Text.Length == 0)
            {
                if (sErrMessage.Length > 0)
                {
                    sErrMessage = sErrMessage + "\n";
                }
                sErrMessage = sErrMessage + "New RouteID required.";
            }
            // An unselected resolution blocks the save, so menuItemSave_Click's own check of the
            // selection always finds one.
            if (lstResolution.SelectedIndex == -1)
            {
                if (sErrMessage.Length > 0)
                {
                    sErrMessage = sErrMessage + "\n";
                }
                sErrMessage = sErrMessage + "Resolution required.";
            }
            if (sErrMessage.Length > 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates first, and on failure shows the collected messages and returns with the form
        /// still open. Otherwise it copies the fields into a new AccountItemClass, encodes the
        /// Extra tab as T/F flags and passes the object to AccountUpdateEditedFields. It then
        /// releases the decoder and camera and closes the form. A database failure is shown in a
        /// message box, but the release and close still follow.
        /// </summary>
        private void menuItemSave_Click(object sender, System.EventArgs e)
        {
            AccountItemClass oOneAccount = new AccountItemClass();
            string sErrMessage = "";
            int hr = 0;
            bool bSuccess = true;
            // do validation.
            if (!ValidateFields(ref sErrMessage))
            {
                MessageBox.Show(sErrMessage, "Incomplete required Fields",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                return;
            }
            // The record to update is identified only by the global current account ID that Load
            // also used.
            oOneAccount.iUniqueID = GlobalVars.iCurrentAccountID;
            oOneAccount.iNewMeterResolutionID = 0;
            if (this.lstResolution.SelectedIndex >= 0)
            {
                String sdisplay = (String)this.lstResolution.SelectedItem;
                String[] sParts = sdisplay.Split('|');
                try
                {
                    // The third '|' field is the Config UniqueID or, in fallback mode, a list
                    // position. If it does not parse, 0 is saved.
                    oOneAccount.iNewMeterResolutionID = Convert.ToInt32(sParts[2]);
                }
                catch
                {
                    oOneAccount.iNewMeterResolutionID = 0;
                }
            }
            // The stored device type is the list position, so reordering lstDeviceType's items
            // changes what saved values mean. With nothing selected, -1 is stored.
            oOneAccount.iDeviceTypeID = this.lstDeviceType.SelectedIndex;
            try
            {
                oOneAccount.iNewReading = Convert.ToInt32(txtNewReading.Text);
            }
            catch
            {
                oOneAccount.iNewReading = 0;
            }
            try
            {
                oOneAccount.iOldReading = Convert.ToInt32(txtOldReading.Text);
            }
            catch
            {
                oOneAccount.iOldReading = 0;
            }
            oOneAccount.sNewAMRSN = txtNewAMR.Text;
            oOneAccount.sAMRSN = txtOldAMR.Text;
            oOneAccount.sNewMeterSN = txtNewSN.Text;
            oOneAccount.sNewRouteID = txtNewRouteID.Text;
            oOneAccount.sLatitude = txtLatitude.Text;
            oOneAccount.sLongitude = txtLongitude.Text;
            // Local time on a 24-hour clock, in a year-first layout whose text order matches
            // chronological order.
            oOneAccount.sStampStatusChange = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            try
            {
                oOneAccount.iOldReading = Convert.ToInt32(txtOldReading.Text);
            }
            catch
            {
                oOneAccount.iOldReading = 0;
            }
            try
            {
                oOneAccount.iNewReading = Convert.ToInt32(txtNewReading.Text);
            }
            catch
            {
                oOneAccount.iNewReading = 0;
            }

            // Status is set only when the loaded status differs from 2. Checked gives Completed
            // and unchecked gives Incomplete.
            if (iPreviousStatus != 2)
            {
                if (chkMarkComplete.Checked)
                {
                    oOneAccount.iStatus = (int)AccountItemClass.AcctStatus.Completed;
                }
                else
                {
                    oOneAccount.iStatus = (int)AccountItemClass.AcctStatus.Incomplete;
                }
            }
            // Builds one T or F per Extra checkbox, in the order 01 to 06, which matches the
            // positions Load reads back.
            oOneAccount.sExtraServices = "";
            if (checkBoxExtra01.Checked)
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "T";
            }
            else
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "F";
            }
            if (checkBoxExtra02.Checked)
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "T";
            }
            else
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "F";
            }
            if (checkBoxExtra03.Checked)
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "T";
            }
            else
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "F";
            }
            if (checkBoxExtra04.Checked)
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "T";
            }
            else
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "F";
            }
            if (checkBoxExtra05.Checked)
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "T";
            }
            else
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "F";
            }
            if (checkBoxExtra06.Checked)
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "T";
            }
            else
            {
                oOneAccount.sExtraServices = oOneAccount.sExtraServices + "F";
            }
            // Six more F characters make the string 12 long. Boxes 01 and 04 checked, for example,
            // give "TFFTFFFFFFFF". Load reads only the first six characters.
            oOneAccount.sExtraServices = oOneAccount.sExtraServices + "FFFFFF";
            if (!GlobalVars.dbi.AccountUpdateEditedFields(oOneAccount, ref sErrMessage, ref hr))
            {
                String sMessage = "Unable to Update Account with new values:" + sErrMessage;
                MessageBox.Show(sMessage, "Save Failure",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            try
            {
                // The decoder is disposed before the camera is handled. Any exception, including a
                // null decoder, is swallowed.
                oDecodeAssembly.Dispose();
            }
            catch { }
            // Stops the preview and disconnects before Dispose. On success the flag is cleared, so
            // the Closed handler does not try to disable the camera a second time.
            if (bCameraEnabled)
            {
                bSuccess = CameraDisable(ref sErrMessage);
                if (bSuccess)
                {
                    bCameraEnabled = false;
                }
                else
                {
                    MessageBox.Show("CameraDisable failed: " + sErrMessage, "Camera Exception",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
            }
            try
            {
                camera.Dispose();
            }
            catch { }
            // Closing raises frmEntry_Closed, which disables the camera again only if
            // bCameraEnabled is still true and then disposes it inside a try.
            this.Close();
        }

        /// <summary>
        /// Leaves without writing anything to the database. Edits typed on any tab are discarded,
        /// and the decoder and camera are released.
        /// </summary>
        private void menuItemBack_Click(object sender, System.EventArgs e)
        {
            string sErrMessage = "";
            bool bSuccess = true;
            try
            {
                oDecodeAssembly.Dispose();
            }
            catch { }
            this.Close();
            if (bCameraEnabled)
            {
                bSuccess = CameraDisable(ref sErrMessage);
                if (bSuccess)
                {
                    bCameraEnabled = false;
                }
                else
                {
                    MessageBox.Show("CameraDisable failed: " + sErrMessage, "Camera Exception",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
            }
            try
            {
                camera.Dispose();
            }
            catch { }
        }

        private void tabPageAccount_Click(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Loads the current account into the controls. If several rows matched, the last one read
        /// would win. The Extra checkboxes and the status-dependent save rule depend on the values
        /// set here. A query that runs but finds no row leaves every box blank and shows no
        /// message.
        /// </summary>
        private void frmEntry_Load(object sender, System.EventArgs e)
        {
            string sTable = "Account";
            // The account ID is an integer turned into text, so the criteria string always holds a
            // plain number.
            string sCriteria = " UniqueID = " + GlobalVars.iCurrentAccountID.ToString()
                + " and Deleted = 0 ";
            String sColumns = "Name, Address1, Address2, AccountCode, OldReading, NewReading, MeterSN, NewMeterSN, AMRSN, NewAMRSN, Status, RouteID, NewRouteID, NewMeterResolutionID, DeviceTypeID, Latitude, Longitude, ExtraServices";
            SqlCeDataReader oDataReader = null;
            string sSQL = "";
            int hr = 0;
            int iTemp = 0;
            String sExtraServices;

            // The GPS button is usable only when GPS is enabled and opening it was not declined.
            if (Globals.bGPSOpenDeclined || !Globals.bGPSEnabled)
            {
                btnSetLatLong.Enabled = false;
            }
            else
            {
                btnSetLatLong.Enabled = true;
            }

            if (GlobalVars.dbi.SelectReturnReader(sTable, sCriteria, sColumns, ref oDataReader, ref sSQL, ref hr))
            {
                while (oDataReader.Read())
                {
                    this.txtName.Text = oDataReader["Name"].ToString();
                    this.txtAddress1.Text = oDataReader["Address1"].ToString();
                    this.txtAddress2.Text = oDataReader["Address2"].ToString();
                    this.txtAcctSrv.Text = oDataReader["AccountCode"].ToString();
                    // The stored OldReading goes to the read-only bill box. txtOldReading, which
                    // ValidateFields requires and the save writes, starts empty and must be typed
                    // in.
                    this.txtOldBillReading.Text = oDataReader["OldReading"].ToString();
                    this.txtNewReading.Text = oDataReader["NewReading"].ToString();
                    this.txtOldSN.Text = oDataReader["MeterSN"].ToString();
                    this.txtNewSN.Text = oDataReader["NewMeterSN"].ToString();
                    this.txtOldAMR.Text = oDataReader["AMRSN"].ToString();
                    this.txtNewAMR.Text = oDataReader["NewAMRSN"].ToString();
                    // Only the Completed status checks Mark Complete. Every other status leaves it
                    // clear.
                    if (Convert.ToInt32(oDataReader["status"].ToString()) == (int)AccountItemClass.AcctStatus.Completed)
                    {
                        chkMarkComplete.Checked = true;
                    }
                    else
                    {
                        chkMarkComplete.Checked = false;
                    }
                    this.txtOldRouteID.Text = oDataReader["RouteID"].ToString();
                    this.txtNewRouteID.Text = oDataReader["NewRouteID"].ToString();
                    this.txtLatitude.Text = oDataReader["Latitude"].ToString();
                    this.txtLongitude.Text = oDataReader["Longitude"].ToString();
                    // A value shorter than six characters is padded with F, leaving its missing
                    // boxes unchecked. Boxes are only ever checked here, never cleared, so they
                    // rely on starting unchecked.
                    sExtraServices = oDataReader["ExtraServices"].ToString().PadRight(6, 'F');
                    if (sExtraServices.Substring(0, 1) == "T")
                    {
                        checkBoxExtra01.Checked = true;
                    }
                    if (sExtraServices.Substring(1, 1) == "T")
                    {
                        checkBoxExtra02.Checked = true;
                    }
                    if (sExtraServices.Substring(2, 1) == "T")
                    {
                        checkBoxExtra03.Checked = true;
                    }
                    if (sExtraServices.Substring(3, 1) == "T")
                    {
                        checkBoxExtra04.Checked = true;
                    }
                    if (sExtraServices.Substring(4, 1) == "T")
                    {
                        checkBoxExtra05.Checked = true;
                    }
                    if (sExtraServices.Substring(5, 1) == "T")
                    {
                        checkBoxExtra06.Checked = true;
                    }
                    try
                    {
                        // An empty or non-numeric resolution ID becomes -1, which matches no list
                        // item, so nothing is selected.
                        iTemp = Convert.ToInt32(oDataReader["NewMeterResolutionID"].ToString());
                    }
                    catch
                    {
                        iTemp = -1;
                    }
                    try
                    {
                        // If the status cannot be parsed, it is treated as Incomplete, which lets
                        // the save set a new status.
                        iPreviousStatus = Convert.ToInt32(oDataReader["Status"].ToString());
                    }
                    catch
                    {
                        iPreviousStatus = (int)AccountItemClass.AcctStatus.Incomplete;
                    }
                    // This relies on lstResolution having been filled by the constructor before
                    // Load runs.
                    this.SetMeterModelSelectedFromIndex(iTemp);
                    try
                    {
                        iTemp = Convert.ToInt32(oDataReader["DeviceTypeID"].ToString());
                    }
                    catch
                    {
                        iTemp = -1;
                    }
                    // The value is the list position written by menuItemSave_Click. A value of -1
                    // leaves nothing selected.
                    this.lstDeviceType.SelectedIndex = iTemp;
                }
                oDataReader.Close();
                oDataReader.Dispose();
            }
            else
            {
                // Shown only when the query call itself fails, not when it returns no rows.
                string sMessage = "No Accounts match.";
                MessageBox.Show(sMessage, "Find Results",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        private void tabPageFinish_Click(object sender, System.EventArgs e)
        {

        }

        private void txtOldReading_TextChanged(object sender, System.EventArgs e)
        {
   
        }

        /// <summary>
        /// Fills latitude, longitude and a satellite count, using one of two sources. With a
        /// built-in receiver it reads the shared Globals.position snapshot and returns without the
        /// wait cursor. Otherwise it asks Globals.gps for a fix. Both paths refuse a fix from fewer
        /// than three satellites.
        /// </summary>
        private void btnSetLatLong_Click(object sender, System.EventArgs e)
        {
            string[] sSatellitelib = new string[12];
            string sLat, sLong;
            int iSatellites, iFix, iErr;
            bool bSuccess = true;
            TimeSpan TimeLastUpdated;

            if (Globals.bGPSBuiltIn)
            {
                // If no position has been received yet, the handler returns with every field
                // unchanged and shows nothing.
                if (Globals.position != null)
                {
                    if (Globals.position.SatellitesInSolutionValid && Globals.position.SatellitesInViewValid && Globals.position.SatelliteCountValid)
                    {
                        try
                        {
                            // Shown as "used/in view", so 5 satellites used out of 9 visible
                            // appear as "5/9".
                            txtSatellites.Text = Globals.position.GetSatellitesInSolution().Length + "/" + Globals.position.GetSatellitesInView().Length;
                        }
                        catch
                        {
                            txtSatellites.Text = "";
                        }
                    }
                    else
                    {
                        txtSatellites.Text = "";
                    }
                    // Fewer than three satellites in the solution ends the handler with the old
                    // latitude and longitude left in place.
                    if (Globals.position.GetSatellitesInSolution().Length < 3)
                    {
                        MessageBox.Show("3 GPS satellites must be used in the calculation.");
                        return;
                    }
                    if (Globals.position.LatitudeValid)
                    {
                        sLat = Globals.position.Latitude.ToString();
                        // Long values are cut to 12 characters: "-87.123456789012" becomes
                        // "-87.12345678". An invalid value clears the box.
                        if (sLat.Length > 12)
                        {
                            txtLatitude.Text = sLat.Substring(0, 12);
                        }
                        else
                        {
                            txtLatitude.Text = sLat;
                        }
                    }
                    else
                    {
                        txtLatitude.Text = "";
                    }
                    if (Globals.position.LongitudeValid)
                    {
                        sLong = Globals.position.Longitude.ToString();
                        if (sLong.Length > 12)
                        {
                            txtLongitude.Text = sLong.Substring(0, 12);
                        }
                        else
                        {
                            txtLongitude.Text = sLong;
                        }
                    }
                    else
                    {
                        txtLongitude.Text = "";
                    }
                }
                // This return keeps the built-in path from falling through to the external
                // receiver below.
                return;
            }

            int iTimeOut;
            iSatellites = iFix = 0;
            iTimeOut = 0;
            sLat = sLong = "";
            for (iErr = 0; iErr < sSatellitelib.Length; iErr++)
            {
                sSatellitelib[iErr] = "";
            }
            // The boxes are cleared before asking, so any failure below leaves them empty.
            this.txtLatitude.Text = this.txtLongitude.Text = this.txtSatellites.Text = "";
            Cursor.Current = Cursors.WaitCursor;
            TimeLastUpdated = TimeSpan.FromSeconds(0);
            // A fix older than 5 seconds counts as a failure. With a fresh fix, fewer than three
            // satellites gives its own warning and leaves the boxes empty. For example, 7 seconds
            // gives the failure message, and 3 seconds with 4 satellites fills all three boxes.
            bSuccess = Globals.gps.GetLatLong(ref sLat, ref sLong, ref iFix, ref iSatellites, ref TimeLastUpdated);
            if (bSuccess)
            {
                if (TimeLastUpdated.TotalSeconds > 5)
                {
                    iTimeOut = iTimeOut + 1;
                    bSuccess = false;
                }
                else
                {
                    if (iSatellites < 3)
                    {
                        MessageBox.Show("Insufficient Number of Satellites", "GPS Satellites", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        this.txtLatitude.Text = sLat;
                        this.txtLongitude.Text = sLong;
                        this.txtSatellites.Text = iSatellites.ToString();
                    }
                }
            }
            if (!bSuccess)
            {
                MessageBox.Show("Failed to determine Lat/Long values.", "GPS Failed", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            // This path has no early return, so the wait cursor set above is always restored here.
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Index 3 is the Camera tab. Entering it connects the camera once, and moving to any other
        /// tab disconnects it. On failure the flag keeps its value, so the next tab change tries
        /// again.
        /// </summary>
        private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            bool bSuccess = true;
            string sErrMsg = "";
            if (tabXtra.SelectedIndex == 3)
            {
                if (!bCameraEnabled)
                {
                    bSuccess = CameraEnable(ref sErrMsg);
                    if (bSuccess)
                    {
                        bSuccess = true;
                        bCameraEnabled = true;
                    }
                    else
                    {
                        MessageBox.Show("CameraEnable failed: " + sErrMsg, "Camera Exception",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                }
            }
            else
            {
                if (bCameraEnabled)
                {
                    bSuccess = CameraDisable(ref sErrMsg);
                    if (bSuccess)
                    {
                        bCameraEnabled = false;
                    }
                    else
                    {
                        MessageBox.Show("CameraDisable failed: " + sErrMsg, "Camera Exception",
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    }
                }
            }
        }
        /// <summary>
        /// Disconnects the decoder, then connects the camera with picImage as the preview surface,
        /// reads its ID, turns colour on and the light off, and starts the preview. Any failure
        /// before the preview returns false, with a short description in sMsg. A failed preview is
        /// only shown, and the method still returns true, so the caller marks the camera enabled.
        /// </summary>
        private bool CameraEnable(ref string sMsg)
        {
            bool bSuccess = true;
            try
            {
                // The decoder is disconnected first. CameraDisable reconnects it when the camera
                // is released.
                oDecodeAssembly.Disconnect();
            }
            catch { }
            try
            {
                // We have to connect to the camera assembly before we can use it.
                camera.Connect(picImage.Handle, null, null);

            }
            catch (CameraException e2)
            {
                // A connect failure shows the full exception text here, and the caller then shows
                // the short message as a second box.
                sMsg = e2.ToString();
                MessageBox.Show(sMsg);
                sMsg = "Camera - failed to connect";
                bSuccess = false;
                return bSuccess;
            }

            long cameraID = 0;
            try
            {
                // We need to know the Camera's ID in order to get right settings later.
                camera.GetCameraID(out cameraID);
            }
            catch (CameraException e2)
            {
                sMsg = e2.ToString();
                sMsg = "Camera - failed to get Camera ID";
                bSuccess = false;
                return bSuccess;
            }
            try
            {
                // Set the Color to YES
                camera.SetProperty(CameraProperty.Color, 1, PropertyMode.Current);

            }
            catch (CameraException e2)
            {
                sMsg = e2.ToString();
                sMsg = "Camera - failed to enable color";
                bSuccess = false;
                return bSuccess;
            }
            try
            {
                // Turn the light off by default - this is nice in dark locations.
                camera.SetProperty(CameraProperty.Illumination, 0, PropertyMode.Current);

            }
            catch (CameraException e2)
            {
                sMsg = e2.ToString();
                sMsg = "Camera - failed to set Illumination to Manual";
                bSuccess = false;
                return bSuccess;
            }

            try
            {
                // Set a callback function that gets images if it's called.
                stillImageCallback = new CameraAssembly.StillImageCallback(OnStillImageCallback);

                // Start the preview - the video that snows up on the screen
                camera.StartPreview();
            }
            catch (CameraException e2)
            {
                MessageBox.Show("Start preview failed: " + e2.Message, "Camera Exception",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            return bSuccess;
        }
        /// <summary>
        /// Undoes CameraEnable in reverse order: stop the preview, disconnect the camera, reconnect
        /// the decoder. A failed stop or disconnect returns false before the decoder is
        /// reconnected, and the caller then leaves bCameraEnabled true.
        /// </summary>
        private bool CameraDisable(ref string sMsg)
        {
            bool bSuccess = true;
            try
            {
                camera.StopPreview();
            }
            catch (CameraException e4)
            {
                sMsg = e4.ToString();
                sMsg = "Camera - Stop preview failed.";
                bSuccess = false;
                return bSuccess;
            }
            try
            {
                camera.Disconnect();
            }
            catch (CameraException e4)
            {
                sMsg = e4.ToString();
                sMsg = "Camera Exception Disconnect failed.";
                bSuccess = false;
                return bSuccess;
            }
            try
            {
                // A failed reconnect is ignored, so scanning may simply not respond afterwards,
                // with no message.
                oDecodeAssembly.Connect();
            }
            catch { }
            return bSuccess;
        }

        private void btnSnap_Click(object sender, System.EventArgs e)
        {

        }

        private void OnStillImageCallback
            (
                IntPtr pData,
                long len,
                int height,
                int width,
                int stride
            )
        {
        }

        private void camera_CameraEvent(object sender, CameraAssembly.CameraEventArgs e)
        {
            int taskCode = e.TaskCode;
        }

        private void tabCamera_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Saves a photo as the image folder plus the 8-digit account ID, a 2-digit sequence
        /// number, the time as HHmmss and ".jpg". The file name is therefore always 20 characters,
        /// which is why existing files are matched on their last 20 characters. The sequence is one
        /// more than the highest already on disk for this account, and saving stops once 99 exists.
        /// The result is false on any failure.
        /// </summary>
        private bool SnapImage()
        {
            bool bSuccess = true;
            int iHeight = 0;
            int iWidth = 0;
            string sFilenameBase, sDBFilenameBase, sFilename, sSN, sSuffix, sDBSuffix;
            string[] sFileList;
            // get a filename
            int iMaxImage = 0;
            bool bTooMany = false;
            // The ID is zero-padded to eight digits, so account 42 becomes "00000042".
            sFilenameBase = string.Format("{0}", GlobalVars.iCurrentAccountID.ToString("D8"));

            // change directory. 
            try
            {
                // An unreadable or missing folder stops here. The folder is later joined directly
                // to the file name, so it must end with a path separator.
                sFileList = System.IO.Directory.GetFiles(Globals.sImageFolder);
            }
            catch (Exception)
            {
                MessageBox.Show("Invalid Directory: " + Globals.sImageFolder);
                bSuccess = false;
                return bSuccess;
            }
            sSuffix = iMaxImage.ToString("00");
            foreach (string sFile in sFileList)
            {
                // For a match, the last 20 characters must start with this account's 8 digits. The
                // next two characters are the sequence number.
                if (sFile.Length >= 20)
                {
                    sSN = sFile.Substring(sFile.Length - 20);
                    sDBFilenameBase = sSN.Substring(0, 8);
                    if (sDBFilenameBase == sFilenameBase)
                    {
                        sDBSuffix = sSN.Substring(8, 2);
                        // A text comparison works because both sides are two digits, so "09" sorts
                        // before "10". The search starts from "00" and keeps the highest suffix
                        // found.
                        if (sDBSuffix.CompareTo(sSuffix) > 0)
                        {
                            // Any existing "99" ends the search and blocks the save, so the
                            // sequence never reaches 100.
                            if (sDBSuffix == "99")
                            {
                                bTooMany = true;
                                break;
                            }
                            else
                            {
                                sSuffix = sDBSuffix;
                            }
                        }
                    }
                }
            }
            if (bTooMany)
            {
                MessageBox.Show("Only 99 images per install permitted.  Image not saved.", "Only 99 images",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                bSuccess = false;
                return bSuccess;
            }
            // With no earlier images the highest suffix is still "00", so the first file gets
            // "01". After "07", the next file gets "08".
            iMaxImage = int.Parse(sSuffix)+1; 
            sFilename = Globals.sImageFolder + sFilenameBase + iMaxImage.ToString("00") + DateTime.Now.ToString("HHmmss") + ".jpg";
            // make sure light is off, snap, save image, light off
            btnSnap.Visible = false;
            try
            {
                // The dimensions are not used further. A failure here marks the result false, but
                // the snapshot is still attempted.
                camera.GetResolutionDimensions( out iHeight, out iWidth, -1);
            }
            catch (CameraException e2)
            {
                MessageBox.Show("Snap failed: " + e2.Message, "Camera Exception",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                bSuccess = false;
            }
            try
            {
                // Writes a medium-quality JPEG straight to sFilename.
                camera.SnapPicture(sFilename, JPGQuality.Medium);
            }
            catch (CameraException e2)
            {
                MessageBox.Show("Snap " + sFilename + " failed: " + e2.Message, "Camera Exception",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                bSuccess = false;
            }
            // The button is shown again and the beep plays even when the snapshot failed.
            btnSnap.Visible = true;
            frmEntry.MessageBeep();
            return bSuccess;
        }

        /// <summary>
        /// Reads the current illumination value and writes the other one: 1 becomes 0, and anything
        /// else becomes 1. If the read fails, the value stays 0 and the light is switched on.
        /// Without a connected camera it returns at once, and the result is true on every path.
        /// </summary>
        private bool ToggleLight()
        {
            int iCurVal1 = 0;
            int iCurVal2 = 0;
            if (!bCameraEnabled)
            {
                return true;
            }
            bool bSuccess = true;
            try
            {
                camera.GetProperty(CameraProperty.Illumination, out iCurVal1, out iCurVal2);
            }
            catch (CameraException e2)
            {
                MessageBox.Show("Can't get flash value: " + e2.Message, "Camera Exception",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                
            }
            if (iCurVal1 == 1)
            {
                iCurVal1 = 0;
            }
            else
            {
                iCurVal1 = 1;
            }
            try
            {
                camera.SetProperty(CameraProperty.Illumination, iCurVal1, PropertyMode.Current);
            }
            catch (CameraException e2)
            {
                MessageBox.Show("Can't set flash: " + e2.Message, "Camera Exception",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

            }
            return bSuccess;
        }

        private void btnLight_Click(object sender, EventArgs e)
        {
            ToggleLight();
        }

        private void btnSnap_Click_1(object sender, EventArgs e)
        {
            SnapImage();
        }

        /// <summary>
        /// Runs after every close, whether from Save, Back or elsewhere. It stops the camera if it
        /// is still enabled and disposes it. Errors from Dispose, including a null camera, are
        /// swallowed.
        /// </summary>
        private void frmEntry_Closed(object sender, EventArgs e)
        {
            bool bSuccess;
            string sErrMessage="";

            if (bCameraEnabled)
            {
                bSuccess = CameraDisable(ref sErrMessage);
                if (bSuccess)
                {
                    bCameraEnabled = false;
                }
                else
                {
                    MessageBox.Show("CameraDisable failed: " + sErrMessage, "Camera Exception",
                                MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                }
            }
            try
            {
                camera.Dispose();
            }
            catch { }
        }

        private void buttonCopyRoute_Click(object sender, EventArgs e)
        {
            // Copies the read-only old route into the editable new route box, which ValidateFields
            // requires.
            txtNewRouteID.Text = txtOldRouteID.Text;
        }

        private void btnCopySN_Click(object sender, EventArgs e)
        {
            // Copies the old serial into New S/N. The next scan will then be treated as an AMR
            // code rather than a serial.
            txtNewSN.Text = txtOldSN.Text;
        }
        /// <summary>
        /// only works as long as every backspace copied to keypress
        /// also, only works as long as user is appending not inserting (can modify by leaving sReading one key behind
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void HandleNumericRtoL(Object sender, KeyPressEventArgs e)
        {
            // Digits are added to the front of the text instead of the end, so typing 1, 2, 3
            // shows "321". Backspace removes the first character, which is the digit typed most
            // recently. Handled is set for digits, backspace and every listed letter or symbol, so
            // the box does not insert them itself.
            String sNumbers = "0123456789",
            sNonNums = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz!@#$%^&*()_+=/?.,><;:[]{}\\'\"",
            sReading = "";
            Int32 iChkLen = 0;

            //backspace pressed
            if (e.KeyChar == (char)8)
            {
                sReading = "";
                if (sender == txtOldReading)
                {
                    sReading = txtOldReading.Text;
                }
                if (sender == txtNewReading)
                {
                    sReading = txtNewReading.Text;
                }
                iChkLen = sReading.Length;
                if (iChkLen > 0)
                {
                    // "321" becomes "21". An empty box stays empty.
                    sReading = sReading.Remove(0, 1);
                }
                if (sender == txtOldReading)
                {
                    txtOldReading.Text = sReading;
                }
                if (sender == txtNewReading)
                {
                    txtNewReading.Text = sReading;
                }
                e.Handled = true;
            }
            //number pressed
            if (sNumbers.IndexOf(e.KeyChar) > -1)
            {
                sReading = "";
                if (sender == txtOldReading)
                {
                    sReading = txtOldReading.Text;
                }
                if (sender == txtNewReading)
                {
                    sReading = txtNewReading.Text;
                }
                iChkLen = sReading.Length;
                // With "45" in the box, pressing 7 gives "745".
                sReading = e.KeyChar + sReading;
                if (sender == txtOldReading)
                {
                    txtOldReading.Text = sReading;
                }
                if (sender == txtNewReading)
                {
                    txtNewReading.Text = sReading;
                }
                e.Handled = true;
            }
            //non-number pressed
            if (sNonNums.IndexOf(e.KeyChar) > -1)
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// In left-to-right mode the key is left alone and the box types normally.
        /// </summary>
        private void txtOldReading_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Globals.bRtoLReading)
            {
                HandleNumericRtoL(sender, e);
            }
        }

        /// <summary>
        /// Flips the reading direction for the whole program, updates the caption and stores "1" or
        /// "0" in the Code column of Setting row 1029. It updates the row if it can be read and
        /// inserts it otherwise. The in-memory mode stays flipped even if the database write fails.
        /// </summary>
        private void btnReadDirection_Click(object sender, EventArgs e)
        {
            string sTable = "Setting";
            string sColumn = "Code";
            string sCriteria = "SettingID = " + string.Format("{0}", 1029);
            string sConfigVal = "";
            string sErrMessage = "";
            String sSQL;
            Int32 iHR = 0;

            Globals.bRtoLReading = !Globals.bRtoLReading;
            if (Globals.bRtoLReading)
            {
                btnReadDirection.Text = "R to L";
            }
            else
            {
                btnReadDirection.Text = "L to R";
            }

            String sRtoLReading = Globals.bRtoLReading ? "1" : "0";

            // The value read back is not used. The call only decides between update and insert.
            if (GlobalVars.dbi.SelectReturnStringCol(sTable, sCriteria, sColumn, ref sConfigVal, ref sErrMessage, ref iHR))
            {
                sSQL = "update Setting set Code = '" + sRtoLReading + "' where SettingID = " + string.Format("{0}", 1029);
                if (!GlobalVars.dbi.ExecuteNonQuery(sSQL, ref sErrMessage, ref iHR))
                {
                    MessageBox.Show("Could not update GPS Enabled Setting");
                }
            }
            else
            {
                sSQL = "insert into Setting (SettingID, Code) values ("
                    + string.Format("{0}", 1029)
                    + ", '" + sRtoLReading + "')";
                if (!GlobalVars.dbi.ExecuteNonQuery(sSQL, ref sErrMessage, ref iHR))
                {
                    MessageBox.Show("Could not update GPS Enabled setting");
                }
            }
        }

        private void txtNewReading_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Uses the same right-to-left handling as the old-reading box, and does nothing in
            // left-to-right mode.
            if (Globals.bRtoLReading)
            {
                HandleNumericRtoL(sender, e);
            }
        }
    }
}
