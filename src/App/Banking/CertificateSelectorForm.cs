/*
 * A dialog for picking a certificate or key from one of several sources, with one tab for each:
 * user and system certificate stores, PFX files, PEM and PPK key files, public key or certificate
 * files, and SSH public keys. The form passes itself to CertificateSource as the callback target.
 * Store names and certificates reach it through OnStoreName and OnCertificate and wait in
 * storeNames and certificates until LoadStores or ListCertificates copies them into a combo box or
 * list view. Each path that picks something sets selectedEntry and enables OK and Clear.
 * GetSelectedEntry returns that pick, and ShowEntry reopens an earlier pick on its tab. In
 * private-key mode the public key and SSH tabs are removed, and certificates without a private key
 * are not collected.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace App.Banking {
	/// <summary>
	///    Summary description for CertificateSelectorForm.
	/// </summary>
	internal class CertificateSelectorForm : Form, ICertificateCallback {
		protected CheckBox ShowPasswordCheckBox;
		protected Button CancelBtn;
		protected Button OkBtn;
		protected Button ClearBtn;
		protected TabControl MainTabControl;
		protected TabPage SystemStoreTab;
		protected TabPage UserStoreTab;
		protected TabPage PfxTab;
		protected TabPage PemTab;
		protected TabPage PpkTab;
		protected TabPage PublicKeyTab;
		protected TabPage SshKeyTab;
		protected GroupBox SystemStoreGroup;
		protected GroupBox SystemCertificatesGroup;
		protected ComboBox SystemStoreCombo;
		protected ListView SystemCertificateList;
		protected ColumnHeader SystemIssuedToHeader;
		protected ColumnHeader SystemIssuedByHeader;
		protected ColumnHeader SystemExpirationHeader;
		protected GroupBox UserCertificatesGroup;
		protected ListView UserCertificateList;
		protected ColumnHeader UserIssuedToHeader;
		protected ColumnHeader UserIssuedByHeader;
		protected ColumnHeader UserExpirationHeader;
		protected GroupBox UserStoreGroup;
		protected ComboBox UserStoreCombo;
		protected GroupBox UserAccountGroup;
		protected GroupBox PfxCertificatesGroup;
		protected ListView PfxCertificateList;
		protected ColumnHeader PfxIssuedToHeader;
		protected ColumnHeader PfxIssuedByHeader;
		protected ColumnHeader PfxExpirationHeader;
		protected GroupBox PfxFileGroup;
		protected Button PfxOpenButton;
		protected GroupBox PemKeyGroup;
		protected TextBox PemKeyText;
		protected GroupBox PpkKeyGroup;
		protected TextBox PpkKeyText;
		protected TextBox PfxPathText;
		protected GroupBox PublicKeyDataGroup;
		protected TextBox PublicKeyDataText;
		protected GroupBox PublicKeyFileGroup;
		protected Button PublicKeyOpenButton;
		protected Button PublicKeyBrowseButton;
		protected TextBox PublicKeyPathText;
		protected OpenFileDialog FileOpenDialog;
		protected Label currentUserLabel;
		protected Button changeUserButton;
		protected Label PfxPasswordLabel;
		protected TextBox PfxPasswordText;
		protected Label PfxLocationLabel;
		protected GroupBox PemFileGroup;
		protected Label PemPasswordLabel;
		protected TextBox PemPasswordText;
		protected Label PemLocationLabel;
		protected Button PemOpenButton;
		protected TextBox PemPathText;
		protected Button PemBrowseButton;
		protected GroupBox PpkFileGroup;
		protected Label PpkPasswordLabel;
		protected TextBox PpkPasswordText;
		protected Label PpkLocationLabel;
		protected Button PpkOpenButton;
		protected TextBox PpkPathText;
		protected Button PpkBrowseButton;
		protected GroupBox SshKeyGroup;
		protected TextBox SshKeyText;
		protected GroupBox SshFileGroup;
		protected Button SshOpenButton;
		protected Button SshBrowseButton;
		protected TextBox SshPathText;

		/// <summary>
		/// Returned by GetResources, which OnChangeUserClick hands to UserAccountDialog.
		/// </summary>
		private System.Resources.ResourceManager resources;
		/// <summary>
		/// Parses expiry text of the exact shape two-digit day, abbreviated month name, four-digit
		/// year and 24-hour time, using the invariant culture, then renders it as a short date in
		/// the current culture. ParseExact throws FormatException for any other shape, and that
		/// exception leaves ListCertificates partway through filling its list.
		/// </summary>
		private static string FormatDate( string value ) {
			return System.DateTime.ParseExact( value, "dd-MMM-yyyy HH:mm:ss", formatProvider ).ToShortDateString();
		}
		/// <summary>
		/// Opens in public key and certificate mode, keeping all seven tabs.
		/// </summary>
		public CertificateSelectorForm() : this( false ) {}
		/// <summary>
		/// The current pick. Null means nothing is chosen, and this is the value GetSelectedEntry
		/// returns.
		/// </summary>
		private CertificateHandle selectedEntry = null;
		private CertificateSource certificateSource = null;
		private UserStore userStore = null;
		/// <summary>
		/// A short-lived buffer filled by OnCertificate. ListCertificates empties it before and
		/// after each listing.
		/// </summary>
		private ArrayList certificates = new ArrayList();
		/// <summary>
		/// A short-lived buffer filled by OnStoreName. LoadStores empties it before and after each
		/// listing.
		/// </summary>
		private ArrayList storeNames = new ArrayList();
		private bool privateKeyMode = false;
		public CertificateSelectorForm( bool privateKeyOnly ) {
			privateKeyMode = privateKeyOnly;
			InitializeComponent();
			// The source must exist before the tab selection below, because OnTabChanged and the
			// store-combo handlers it triggers all go through certificateSource.
			certificateSource = new CertificateSource( this, this );
			userStore = new UserStore();
			if ( privateKeyMode ) {
				Name = "PrivateKeySelectorForm";
				Text = "Select a Private Key";
				MainTabControl.TabPages.Remove( PublicKeyTab );
				MainTabControl.TabPages.Remove( SshKeyTab );
			}
			MainTabControl.SelectedTab = UserStoreTab;
			// Runs the tab handler for the starting tab, so the user label and user store list are
			// filled when the form first shows.
			OnTabChanged( null, null );
		}
		private void InitializeComponent() {
			CancelBtn = new System.Windows.Forms.Button();
			OkBtn = new System.Windows.Forms.Button();
			ClearBtn = new System.Windows.Forms.Button();
			FileOpenDialog = new System.Windows.Forms.OpenFileDialog();
			MainTabControl = new System.Windows.Forms.TabControl();
			UserStoreTab = new System.Windows.Forms.TabPage();
			UserAccountGroup = new System.Windows.Forms.GroupBox();
			currentUserLabel = new System.Windows.Forms.Label();
			changeUserButton = new System.Windows.Forms.Button();
			UserCertificatesGroup = new System.Windows.Forms.GroupBox();
			UserCertificateList = new System.Windows.Forms.ListView();
			UserIssuedToHeader = new System.Windows.Forms.ColumnHeader();
			UserIssuedByHeader = new System.Windows.Forms.ColumnHeader();
			UserExpirationHeader = new System.Windows.Forms.ColumnHeader();
			UserStoreGroup = new System.Windows.Forms.GroupBox();
			UserStoreCombo = new System.Windows.Forms.ComboBox();
			SystemStoreTab = new System.Windows.Forms.TabPage();
			SystemCertificatesGroup = new System.Windows.Forms.GroupBox();
			SystemCertificateList = new System.Windows.Forms.ListView();
			SystemIssuedToHeader = new System.Windows.Forms.ColumnHeader();
			SystemIssuedByHeader = new System.Windows.Forms.ColumnHeader();
			SystemExpirationHeader = new System.Windows.Forms.ColumnHeader();
			SystemStoreGroup = new System.Windows.Forms.GroupBox();
			SystemStoreCombo = new System.Windows.Forms.ComboBox();
			PfxTab = new System.Windows.Forms.TabPage();
			PfxCertificatesGroup = new System.Windows.Forms.GroupBox();
			PfxCertificateList = new System.Windows.Forms.ListView();
			PfxIssuedToHeader = new System.Windows.Forms.ColumnHeader();
			PfxIssuedByHeader = new System.Windows.Forms.ColumnHeader();
			PfxExpirationHeader = new System.Windows.Forms.ColumnHeader();
			PfxFileGroup = new System.Windows.Forms.GroupBox();
			ShowPasswordCheckBox = new System.Windows.Forms.CheckBox();
			PfxPasswordLabel = new System.Windows.Forms.Label();
			PfxPathText = new System.Windows.Forms.TextBox();
			PfxPasswordText = new System.Windows.Forms.TextBox();
			PfxOpenButton = new System.Windows.Forms.Button();
			PfxLocationLabel = new System.Windows.Forms.Label();
			PemTab = new System.Windows.Forms.TabPage();
			PemFileGroup = new System.Windows.Forms.GroupBox();
			PemPasswordLabel = new System.Windows.Forms.Label();
			PemPasswordText = new System.Windows.Forms.TextBox();
			PemLocationLabel = new System.Windows.Forms.Label();
			PemOpenButton = new System.Windows.Forms.Button();
			PemPathText = new System.Windows.Forms.TextBox();
			PemBrowseButton = new System.Windows.Forms.Button();
			PemKeyGroup = new System.Windows.Forms.GroupBox();
			PemKeyText = new System.Windows.Forms.TextBox();
			PpkTab = new System.Windows.Forms.TabPage();
			PpkFileGroup = new System.Windows.Forms.GroupBox();
			PpkPasswordLabel = new System.Windows.Forms.Label();
			PpkPasswordText = new System.Windows.Forms.TextBox();
			PpkLocationLabel = new System.Windows.Forms.Label();
			PpkOpenButton = new System.Windows.Forms.Button();
			PpkPathText = new System.Windows.Forms.TextBox();
			PpkBrowseButton = new System.Windows.Forms.Button();
			PpkKeyGroup = new System.Windows.Forms.GroupBox();
			PpkKeyText = new System.Windows.Forms.TextBox();
			PublicKeyTab = new System.Windows.Forms.TabPage();
			PublicKeyDataGroup = new System.Windows.Forms.GroupBox();
			PublicKeyDataText = new System.Windows.Forms.TextBox();
			PublicKeyFileGroup = new System.Windows.Forms.GroupBox();
			PublicKeyOpenButton = new System.Windows.Forms.Button();
			PublicKeyPathText = new System.Windows.Forms.TextBox();
			PublicKeyBrowseButton = new System.Windows.Forms.Button();
			SshKeyTab = new System.Windows.Forms.TabPage();
			SshKeyGroup = new System.Windows.Forms.GroupBox();
			SshKeyText = new System.Windows.Forms.TextBox();
			SshFileGroup = new System.Windows.Forms.GroupBox();
			SshOpenButton = new System.Windows.Forms.Button();
			SshPathText = new System.Windows.Forms.TextBox();
			SshBrowseButton = new System.Windows.Forms.Button();
			MainTabControl.SuspendLayout();
			UserStoreTab.SuspendLayout();
			UserAccountGroup.SuspendLayout();
			UserCertificatesGroup.SuspendLayout();
			UserStoreGroup.SuspendLayout();
			SystemStoreTab.SuspendLayout();
			SystemCertificatesGroup.SuspendLayout();
			SystemStoreGroup.SuspendLayout();
			PfxTab.SuspendLayout();
			PfxCertificatesGroup.SuspendLayout();
			PfxFileGroup.SuspendLayout();
			PemTab.SuspendLayout();
			PemFileGroup.SuspendLayout();
			PemKeyGroup.SuspendLayout();
			PpkTab.SuspendLayout();
			PpkFileGroup.SuspendLayout();
			PpkKeyGroup.SuspendLayout();
			PublicKeyTab.SuspendLayout();
			PublicKeyDataGroup.SuspendLayout();
			PublicKeyFileGroup.SuspendLayout();
			SshKeyTab.SuspendLayout();
			SshKeyGroup.SuspendLayout();
			SuspendLayout();
			// 
			// bCancel
			// 
			CancelBtn.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			CancelBtn.DialogResult = DialogResult.Cancel;
			CancelBtn.Location = new System.Drawing.Point( 525, 334 );
			CancelBtn.Name = "CancelBtn";
			CancelBtn.Size = new System.Drawing.Size( 75, 23 );
			CancelBtn.TabIndex = 6;
			CancelBtn.Text = "Cancel";
			// 
			// bOK
			// 
			OkBtn.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			OkBtn.DialogResult = DialogResult.OK;
			OkBtn.Location = new System.Drawing.Point( 444, 334 );
			OkBtn.Name = "OkBtn";
			OkBtn.Size = new System.Drawing.Size( 75, 23 );
			OkBtn.TabIndex = 5;
			OkBtn.Text = "OK";
			OkBtn.Enabled = false;
			// 
			// bClear
			// 
			ClearBtn.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right ) );
			ClearBtn.Location = new System.Drawing.Point( 12, 334 );
			ClearBtn.Name = "ClearBtn";
			ClearBtn.Size = new System.Drawing.Size( 75, 23 );
			ClearBtn.TabIndex = 6;
			ClearBtn.Text = "Clear";
			ClearBtn.Click += new EventHandler( OnClearClick );
			ClearBtn.Enabled = false;
			// 
			// cTabControl
			// 
			MainTabControl.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			MainTabControl.Controls.Add( SystemStoreTab );
			MainTabControl.Controls.Add( UserStoreTab );
			MainTabControl.Controls.Add( PfxTab );
			MainTabControl.Controls.Add( PemTab );
			MainTabControl.Controls.Add( PpkTab );
			MainTabControl.Controls.Add( PublicKeyTab );
			MainTabControl.Controls.Add( SshKeyTab );
			MainTabControl.Location = new System.Drawing.Point( 12, 12 );
			MainTabControl.Name = "MainTabControl";
			MainTabControl.SelectedIndex = 0;
			MainTabControl.Size = new System.Drawing.Size( 588, 316 );
			MainTabControl.TabIndex = 7;
			MainTabControl.SelectedIndexChanged += new EventHandler( OnTabChanged );
			// 
			// cSystem_Tab
			// 
			SystemStoreTab.Controls.Add( SystemCertificatesGroup );
			SystemStoreTab.Controls.Add( SystemStoreGroup );
			SystemStoreTab.Location = new System.Drawing.Point( 4, 22 );
			SystemStoreTab.Name = "SystemStoreTab";
			SystemStoreTab.Size = new System.Drawing.Size( 580, 290 );
			SystemStoreTab.TabIndex = 0;
			SystemStoreTab.Text = "System Store";
			// 
			// cSystemCertificatesArea
			// 
			SystemCertificatesGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			SystemCertificatesGroup.Controls.Add( SystemCertificateList );
			SystemCertificatesGroup.Location = new System.Drawing.Point( 3, 55 );
			SystemCertificatesGroup.Name = "SystemCertificatesGroup";
			SystemCertificatesGroup.Size = new System.Drawing.Size( 574, 232 );
			SystemCertificatesGroup.TabIndex = 1;
			SystemCertificatesGroup.TabStop = false;
			SystemCertificatesGroup.Text = "Certificates";
			// 
			// cSystemCertificates
			// 
			SystemCertificateList.AllowColumnReorder = true;
			SystemCertificateList.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			SystemCertificateList.Columns.AddRange( new ColumnHeader[] {
				SystemIssuedToHeader,
				SystemIssuedByHeader,
				SystemExpirationHeader} );
			SystemCertificateList.Location = new System.Drawing.Point( 6, 19 );
			SystemCertificateList.Name = "SystemCertificateList";
			SystemCertificateList.MultiSelect = false;
			SystemCertificateList.HideSelection = false;
			SystemCertificateList.FullRowSelect = true;
			SystemCertificateList.Size = new System.Drawing.Size( 562, 207 );
			SystemCertificateList.TabIndex = 0;
			SystemCertificateList.View = System.Windows.Forms.View.Details;
			SystemCertificateList.Click += new EventHandler( OnCertificateClick );
			// 
			// columnHeader1
			// 
			SystemIssuedToHeader.Text = "Issued To";
			SystemIssuedToHeader.Width = 204;
			// 
			// columnHeader2
			// 
			SystemIssuedByHeader.Text = "Issued By";
			SystemIssuedByHeader.Width = 204;
			// 
			// columnHeader3
			// 
			SystemExpirationHeader.Text = "Expiration Date";
			SystemExpirationHeader.Width = 150;
			// 
			// cSystemStoreArea
			// 
			SystemStoreGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			SystemStoreGroup.Controls.Add( SystemStoreCombo );
			SystemStoreGroup.Location = new System.Drawing.Point( 3, 3 );
			SystemStoreGroup.Name = "SystemStoreGroup";
			SystemStoreGroup.Size = new System.Drawing.Size( 574, 46 );
			SystemStoreGroup.TabIndex = 0;
			SystemStoreGroup.TabStop = false;
			SystemStoreGroup.Text = "Store";
			// 
			// cSystemStoreList
			// 
			SystemStoreCombo.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			SystemStoreCombo.Location = new System.Drawing.Point( 6, 19 );
			SystemStoreCombo.Name = "SystemStoreCombo";
			SystemStoreCombo.Size = new System.Drawing.Size( 562, 21 );
			SystemStoreCombo.TabIndex = 0;
			SystemStoreCombo.SelectedIndexChanged += new EventHandler( this.OnSystemStoreChanged );
			// 
			// cUserStoreTab
			// 
			UserStoreTab.Controls.Add( UserAccountGroup );
			UserStoreTab.Controls.Add( UserCertificatesGroup );
			UserStoreTab.Controls.Add( UserStoreGroup );
			UserStoreTab.Location = new System.Drawing.Point( 4, 22 );
			UserStoreTab.Name = "UserStoreTab";
			UserStoreTab.Size = new System.Drawing.Size( 580, 290 );
			UserStoreTab.TabIndex = 1;
			UserStoreTab.Text = "User Store";
			// 
			// cUserAccountArea
			// 
			UserAccountGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) );
			UserAccountGroup.Controls.Add( currentUserLabel );
			UserAccountGroup.Controls.Add( changeUserButton );
			UserAccountGroup.Location = new System.Drawing.Point( 329, 3 );
			UserAccountGroup.Name = "UserAccountGroup";
			UserAccountGroup.Size = new System.Drawing.Size( 248, 46 );
			UserAccountGroup.TabIndex = 1;
			UserAccountGroup.TabStop = false;
			UserAccountGroup.Text = "User Account";
			// 
			// cUserAccountLabel
			// 
			currentUserLabel.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			currentUserLabel.Location = new System.Drawing.Point( 6, 22 );
			currentUserLabel.Name = "currentUserLabel";
			currentUserLabel.Size = new System.Drawing.Size( 155, 18 );
			currentUserLabel.TabIndex = 0;
			currentUserLabel.Text = "Current User";
			// 
			// cUserAccountIChangeButton
			// 
			changeUserButton.Location = new System.Drawing.Point( 167, 17 );
			changeUserButton.Name = "changeUserButton";
			changeUserButton.Size = new System.Drawing.Size( 75, 23 );
			changeUserButton.TabIndex = 1;
			changeUserButton.Text = "Change...";
			changeUserButton.Click += new EventHandler( OnChangeUserClick );
			// 
			// cUserCertificatesArea
			// 
			UserCertificatesGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			UserCertificatesGroup.Controls.Add( UserCertificateList );
			UserCertificatesGroup.Location = new System.Drawing.Point( 3, 55 );
			UserCertificatesGroup.Name = "UserCertificatesGroup";
			UserCertificatesGroup.Size = new System.Drawing.Size( 574, 232 );
			UserCertificatesGroup.TabIndex = 2;
			UserCertificatesGroup.TabStop = false;
			UserCertificatesGroup.Text = "Certificates";
			// 
			// cUserCertificates
			// 
			UserCertificateList.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			UserCertificateList.Columns.AddRange( new ColumnHeader[] {
				UserIssuedToHeader,
				UserIssuedByHeader,
				UserExpirationHeader} );
			UserCertificateList.Location = new System.Drawing.Point( 6, 19 );
			UserCertificateList.Name = "UserCertificateList";
			UserCertificateList.MultiSelect = false;
			UserCertificateList.HideSelection = false;
			UserCertificateList.FullRowSelect = true;
			UserCertificateList.Size = new System.Drawing.Size( 562, 207 );
			UserCertificateList.TabIndex = 0;
			UserCertificateList.View = System.Windows.Forms.View.Details;
			UserCertificateList.Click += new EventHandler( OnCertificateClick );
			// 
			// columnHeader8
			// 
			UserIssuedToHeader.Text = "Issued To";
			UserIssuedToHeader.Width = 204;
			// 
			// columnHeader7
			// 
			UserIssuedByHeader.Text = "Issued By";
			UserIssuedByHeader.Width = 204;
			// 
			// columnHeader6
			// 
			UserExpirationHeader.Text = "Expiration Date";
			UserExpirationHeader.Width = 150;
			// 
			// cUserStoreArea
			// 
			UserStoreGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			UserStoreGroup.Controls.Add( UserStoreCombo );
			UserStoreGroup.Location = new System.Drawing.Point( 3, 3 );
			UserStoreGroup.Name = "UserStoreGroup";
			UserStoreGroup.Size = new System.Drawing.Size( 320, 46 );
			UserStoreGroup.TabIndex = 0;
			UserStoreGroup.TabStop = false;
			UserStoreGroup.Text = "Store";
			// 
			// cUserStoreList
			// 
			UserStoreCombo.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			UserStoreCombo.Location = new System.Drawing.Point( 6, 19 );
			UserStoreCombo.Name = "UserStoreCombo";
			UserStoreCombo.Size = new System.Drawing.Size( 308, 21 );
			UserStoreCombo.TabIndex = 0;
			UserStoreCombo.SelectedIndexChanged += new EventHandler( OnUserStoreChanged );
			// 
			// cPFXTab
			// 
			PfxTab.Controls.Add( PfxCertificatesGroup );
			PfxTab.Controls.Add( PfxFileGroup );
			PfxTab.Location = new System.Drawing.Point( 4, 22 );
			PfxTab.Name = "PfxTab";
			PfxTab.Size = new System.Drawing.Size( 580, 290 );
			PfxTab.TabIndex = 2;
			PfxTab.Text = "PFX File";
			// 
			// cPFXCertificatesArea
			// 
			PfxCertificatesGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			PfxCertificatesGroup.Controls.Add( PfxCertificateList );
			PfxCertificatesGroup.Location = new System.Drawing.Point( 3, 83 );
			PfxCertificatesGroup.Name = "PfxCertificatesGroup";
			PfxCertificatesGroup.Size = new System.Drawing.Size( 574, 204 );
			PfxCertificatesGroup.TabIndex = 1;
			PfxCertificatesGroup.TabStop = false;
			PfxCertificatesGroup.Text = "Certificates";
			// 
			// cPFXCertificates
			// 
			PfxCertificateList.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			PfxCertificateList.Columns.AddRange( new ColumnHeader[] {
				PfxIssuedToHeader,
				PfxIssuedByHeader,
				PfxExpirationHeader} );
			PfxCertificateList.Location = new System.Drawing.Point( 6, 19 );
			PfxCertificateList.Name = "PfxCertificateList";
			PfxCertificateList.MultiSelect = false;
			PfxCertificateList.HideSelection = false;
			PfxCertificateList.FullRowSelect = true;
			PfxCertificateList.Size = new System.Drawing.Size( 562, 179 );
			PfxCertificateList.TabIndex = 0;
			PfxCertificateList.View = System.Windows.Forms.View.Details;
			PfxCertificateList.Click += new EventHandler( OnCertificateClick );
			// 
			// columnHeader11
			// 
			PfxIssuedToHeader.Text = "Issued To";
			PfxIssuedToHeader.Width = 204;
			// 
			// columnHeader10
			// 
			PfxIssuedByHeader.Text = "Issued By";
			PfxIssuedByHeader.Width = 204;
			// 
			// columnHeader9
			// 
			PfxExpirationHeader.Text = "Expiration Date";
			PfxExpirationHeader.Width = 150;
			// 
			// cPFXSearcherArea
			// 
			PfxFileGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			PfxFileGroup.Controls.Add( ShowPasswordCheckBox );
			PfxFileGroup.Controls.Add( PfxPasswordLabel );
			PfxFileGroup.Controls.Add( PfxPathText );
			PfxFileGroup.Controls.Add( PfxPasswordText );
			PfxFileGroup.Controls.Add( PfxOpenButton );
			PfxFileGroup.Controls.Add( PfxLocationLabel );
			PfxFileGroup.Location = new System.Drawing.Point( 3, 3 );
			PfxFileGroup.Name = "PfxFileGroup";
			PfxFileGroup.Size = new System.Drawing.Size( 574, 74 );
			PfxFileGroup.TabIndex = 0;
			PfxFileGroup.TabStop = false;
			PfxFileGroup.Text = "PFX File";
			// 
			// cShowPasswordCheck
			// 
			ShowPasswordCheckBox.AutoSize = true;
			ShowPasswordCheckBox.Location = new System.Drawing.Point( 466, 49 );
			ShowPasswordCheckBox.Name = "ShowPasswordCheckBox";
			ShowPasswordCheckBox.Size = new System.Drawing.Size( 102, 17 );
			ShowPasswordCheckBox.TabIndex = 5;
			ShowPasswordCheckBox.Text = "Show Password";
			ShowPasswordCheckBox.UseVisualStyleBackColor = true;
			ShowPasswordCheckBox.CheckedChanged += new EventHandler( OnShowPasswordChanged );
			// 
			// label3
			// 
			PfxPasswordLabel.Location = new System.Drawing.Point( 6, 50 );
			PfxPasswordLabel.Name = "PfxPasswordLabel";
			PfxPasswordLabel.Size = new System.Drawing.Size( 120, 13 );
			PfxPasswordLabel.TabIndex = 3;
			PfxPasswordLabel.Text = "Password (Optional):";
			// 
			// cPFXFilePath
			// 
			PfxPathText.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			PfxPathText.Location = new System.Drawing.Point( 132, 18 );
			PfxPathText.Name = "PfxPathText";
			PfxPathText.Size = new System.Drawing.Size( 328, 20 );
			PfxPathText.TabIndex = 1;
			// 
			// cPFXPassword
			// 
			PfxPasswordText.Location = new System.Drawing.Point( 132, 47 );
			PfxPasswordText.Name = "PfxPasswordText";
			PfxPasswordText.Size = new System.Drawing.Size( 328, 20 );
			PfxPasswordText.TabIndex = 4;
			PfxPasswordText.UseSystemPasswordChar = true;
			// 
			// cPFXOpenButton
			// 
			PfxOpenButton.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			PfxOpenButton.Location = new System.Drawing.Point( 466, 16 );
			PfxOpenButton.Name = "PfxOpenButton";
			PfxOpenButton.Size = new System.Drawing.Size( 75, 23 );
			PfxOpenButton.TabIndex = 2;
			PfxOpenButton.Text = "Open";
			PfxOpenButton.Click += new EventHandler( OnBrowseClick );
			// 
			// label1
			// 
			PfxLocationLabel.Location = new System.Drawing.Point( 6, 21 );
			PfxLocationLabel.Name = "PfxLocationLabel";
			PfxLocationLabel.Size = new System.Drawing.Size( 120, 13 );
			PfxLocationLabel.TabIndex = 0;
			PfxLocationLabel.Text = "PFX File Location:";
			// 
			// cPEMTab
			// 
			PemTab.Controls.Add( PemFileGroup );
			PemTab.Controls.Add( PemKeyGroup );
			PemTab.Location = new System.Drawing.Point( 4, 22 );
			PemTab.Name = "PemTab";
			PemTab.Size = new System.Drawing.Size( 580, 290 );
			PemTab.TabIndex = 3;
			PemTab.Text = "PEM";
			// 
			// cPEMSearcherArea
			// 
			PemFileGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			PemFileGroup.Controls.Add( PemPasswordLabel );
			PemFileGroup.Controls.Add( PemPasswordText );
			PemFileGroup.Controls.Add( PemLocationLabel );
			PemFileGroup.Controls.Add( PemOpenButton );
			PemFileGroup.Controls.Add( PemPathText );
			PemFileGroup.Controls.Add( PemBrowseButton );
			PemFileGroup.Location = new System.Drawing.Point( 3, 3 );
			PemFileGroup.Name = "PemFileGroup";
			PemFileGroup.Size = new System.Drawing.Size( 574, 74 );
			PemFileGroup.TabIndex = 0;
			PemFileGroup.TabStop = false;
			PemFileGroup.Text = "PEM File";
			// 
			// cPEMPasswordLabel
			// 
			PemPasswordLabel.Location = new System.Drawing.Point( 6, 50 );
			PemPasswordLabel.Name = "PemPasswordLabel";
			PemPasswordLabel.Size = new System.Drawing.Size( 120, 13 );
			PemPasswordLabel.TabIndex = 3;
			PemPasswordLabel.Text = "Password (Optional):";
			// 
			// cPEMPassword
			// 
			PemPasswordText.Location = new System.Drawing.Point( 132, 47 );
			PemPasswordText.Name = "PemPasswordText";
			PemPasswordText.Size = new System.Drawing.Size( 200, 20 );
			PemPasswordText.TabIndex = 4;
			PemPasswordText.UseSystemPasswordChar = true;
			// 
			// cPEMLocationLabel
			// 
			PemLocationLabel.Location = new System.Drawing.Point( 6, 21 );
			PemLocationLabel.Name = "PemLocationLabel";
			PemLocationLabel.Size = new System.Drawing.Size( 120, 13 );
			PemLocationLabel.TabIndex = 0;
			PemLocationLabel.Text = "PEM File Location:";
			// 
			// cPEMOpenButton
			// 
			PemOpenButton.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			PemOpenButton.Location = new System.Drawing.Point( 493, 45 );
			PemOpenButton.Name = "bPEMOpen";
			PemOpenButton.Size = new System.Drawing.Size( 75, 23 );
			PemOpenButton.TabIndex = 5;
			PemOpenButton.Text = "Open";
			PemOpenButton.Click += new EventHandler( OnOpenClick );
			// 
			// cPEMLocation
			// 
			PemPathText.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			PemPathText.Location = new System.Drawing.Point( 132, 18 );
			PemPathText.Name = "PemPathText";
			PemPathText.Size = new System.Drawing.Size( 355, 20 );
			PemPathText.TabIndex = 1;
			// 
			// cPEMOpenDialogButton
			// 
			PemBrowseButton.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			PemBrowseButton.Location = new System.Drawing.Point( 493, 16 );
			PemBrowseButton.Name = "bPEMBrowse";
			PemBrowseButton.Size = new System.Drawing.Size( 75, 23 );
			PemBrowseButton.TabIndex = 2;
			PemBrowseButton.Text = "Browse...";
			PemBrowseButton.Click += new EventHandler( OnBrowseClick );
			// 
			// cPEMEncodingArea
			// 
			PemKeyGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			PemKeyGroup.Controls.Add( PemKeyText );
			PemKeyGroup.Location = new System.Drawing.Point( 3, 83 );
			PemKeyGroup.Name = "PemKeyGroup";
			PemKeyGroup.Size = new System.Drawing.Size( 574, 204 );
			PemKeyGroup.TabIndex = 1;
			PemKeyGroup.TabStop = false;
			PemKeyGroup.Text = "PEM-Encoded Key";
			// 
			// cPEMKeyData
			// 
			PemKeyText.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			PemKeyText.Font = new System.Drawing.Font( "Courier New", 8.25F );
			PemKeyText.Location = new System.Drawing.Point( 6, 19 );
			PemKeyText.Multiline = true;
			PemKeyText.Name = "PemKeyText";
			PemKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			PemKeyText.Size = new System.Drawing.Size( 562, 179 );
			PemKeyText.TabIndex = 0;
			// 
			// cPPKTab
			// 
			PpkTab.Controls.Add( PpkFileGroup );
			PpkTab.Controls.Add( PpkKeyGroup );
			PpkTab.Location = new System.Drawing.Point( 4, 22 );
			PpkTab.Name = "PpkTab";
			PpkTab.Size = new System.Drawing.Size( 580, 290 );
			PpkTab.TabIndex = 3;
			PpkTab.Text = "PPK";
			// 
			// cPPKSearcherArea
			// 
			PpkFileGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			PpkFileGroup.Controls.Add( PpkPasswordLabel );
			PpkFileGroup.Controls.Add( PpkPasswordText );
			PpkFileGroup.Controls.Add( PpkLocationLabel );
			PpkFileGroup.Controls.Add( PpkOpenButton );
			PpkFileGroup.Controls.Add( PpkPathText );
			PpkFileGroup.Controls.Add( PpkBrowseButton );
			PpkFileGroup.Location = new System.Drawing.Point( 3, 3 );
			PpkFileGroup.Name = "PpkFileGroup";
			PpkFileGroup.Size = new System.Drawing.Size( 574, 74 );
			PpkFileGroup.TabIndex = 0;
			PpkFileGroup.TabStop = false;
			PpkFileGroup.Text = "PPK File";
			// 
			// label5
			// 
			PpkPasswordLabel.Location = new System.Drawing.Point( 6, 50 );
			PpkPasswordLabel.Name = "PpkPasswordLabel";
			PpkPasswordLabel.Size = new System.Drawing.Size( 120, 13 );
			PpkPasswordLabel.TabIndex = 3;
			PpkPasswordLabel.Text = "Password (Optional):";
			// 
			// textBox3
			// 
			PpkPasswordText.Location = new System.Drawing.Point( 132, 47 );
			PpkPasswordText.Name = "PpkPasswordText";
			PpkPasswordText.Size = new System.Drawing.Size( 200, 20 );
			PpkPasswordText.TabIndex = 4;
			PpkPasswordText.UseSystemPasswordChar = true;
			// 
			// label6
			// 
			PpkLocationLabel.Location = new System.Drawing.Point( 6, 21 );
			PpkLocationLabel.Name = "PpkLocationLabel";
			PpkLocationLabel.Size = new System.Drawing.Size( 120, 13 );
			PpkLocationLabel.TabIndex = 0;
			PpkLocationLabel.Text = "PPK File Location:";
			// 
			// bPPKOpen
			// 
			PpkOpenButton.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			PpkOpenButton.Location = new System.Drawing.Point( 493, 45 );
			PpkOpenButton.Name = "bPPKOpen";
			PpkOpenButton.Size = new System.Drawing.Size( 75, 23 );
			PpkOpenButton.TabIndex = 5;
			PpkOpenButton.Text = "Open";
			PpkOpenButton.Click += new EventHandler( OnOpenClick );
			// 
			// textBox4
			// 
			PpkPathText.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			PpkPathText.Location = new System.Drawing.Point( 132, 18 );
			PpkPathText.Name = "PpkPathText";
			PpkPathText.Size = new System.Drawing.Size( 355, 20 );
			PpkPathText.TabIndex = 1;
			// 
			// bPPKBrowse
			// 
			PpkBrowseButton.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			PpkBrowseButton.Location = new System.Drawing.Point( 493, 16 );
			PpkBrowseButton.Name = "bPPKBrowse";
			PpkBrowseButton.Size = new System.Drawing.Size( 75, 23 );
			PpkBrowseButton.TabIndex = 2;
			PpkBrowseButton.Text = "Browse...";
			PpkBrowseButton.Click += new EventHandler( OnBrowseClick );
			// 
			// cPPKEncodingArea
			// 
			PpkKeyGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			PpkKeyGroup.Controls.Add( PpkKeyText );
			PpkKeyGroup.Location = new System.Drawing.Point( 3, 83 );
			PpkKeyGroup.Name = "PpkKeyGroup";
			PpkKeyGroup.Size = new System.Drawing.Size( 574, 204 );
			PpkKeyGroup.TabIndex = 1;
			PpkKeyGroup.TabStop = false;
			PpkKeyGroup.Text = "PEM-Encoded Key";
			// 
			// cPPKKeyData
			// 
			PpkKeyText.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			PpkKeyText.Font = new System.Drawing.Font( "Courier New", 8.25F );
			PpkKeyText.Location = new System.Drawing.Point( 6, 19 );
			PpkKeyText.Multiline = true;
			PpkKeyText.Name = "PpkKeyText";
			PpkKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			PpkKeyText.Size = new System.Drawing.Size( 562, 179 );
			PpkKeyText.TabIndex = 0;
			// 
			// cPubCertTab
			// 
			PublicKeyTab.Controls.Add( PublicKeyDataGroup );
			PublicKeyTab.Controls.Add( PublicKeyFileGroup );
			PublicKeyTab.Location = new System.Drawing.Point( 4, 22 );
			PublicKeyTab.Name = "PublicKeyTab";
			PublicKeyTab.Size = new System.Drawing.Size( 580, 290 );
			PublicKeyTab.TabIndex = 4;
			PublicKeyTab.Text = "Public Key / Certificate";
			// 
			// cPubCertKeyDataArea
			// 
			PublicKeyDataGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			PublicKeyDataGroup.Controls.Add( PublicKeyDataText );
			PublicKeyDataGroup.Location = new System.Drawing.Point( 3, 55 );
			PublicKeyDataGroup.Name = "PublicKeyDataGroup";
			PublicKeyDataGroup.Size = new System.Drawing.Size( 574, 232 );
			PublicKeyDataGroup.TabIndex = 1;
			PublicKeyDataGroup.TabStop = false;
			PublicKeyDataGroup.Text = "Public Key Data";
			// 
			// cPubCertKeyData
			// 
			PublicKeyDataText.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			PublicKeyDataText.Font = new System.Drawing.Font( "Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( ( System.Byte ) ( 0 ) ) );
			PublicKeyDataText.Location = new System.Drawing.Point( 6, 19 );
			PublicKeyDataText.Multiline = true;
			PublicKeyDataText.Name = "PublicKeyDataText";
			PublicKeyDataText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			PublicKeyDataText.Size = new System.Drawing.Size( 562, 207 );
			PublicKeyDataText.TabIndex = 0;
			PublicKeyDataText.ModifiedChanged += new EventHandler( OnPublicKeyDataChanged );
			// 
			// cPubCertSelectArea
			// 
			PublicKeyFileGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			PublicKeyFileGroup.Controls.Add( PublicKeyOpenButton );
			PublicKeyFileGroup.Controls.Add( PublicKeyPathText );
			PublicKeyFileGroup.Controls.Add( PublicKeyBrowseButton );
			PublicKeyFileGroup.Location = new System.Drawing.Point( 3, 3 );
			PublicKeyFileGroup.Name = "PublicKeyFileGroup";
			PublicKeyFileGroup.Size = new System.Drawing.Size( 574, 46 );
			PublicKeyFileGroup.TabIndex = 0;
			PublicKeyFileGroup.TabStop = false;
			PublicKeyFileGroup.Text = "Public Key";
			// 
			// cPubCertOpenButton
			// 
			PublicKeyOpenButton.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			PublicKeyOpenButton.Location = new System.Drawing.Point( 493, 17 );
			PublicKeyOpenButton.Name = "PublicKeyOpenButton";
			PublicKeyOpenButton.Size = new System.Drawing.Size( 75, 23 );
			PublicKeyOpenButton.TabIndex = 2;
			PublicKeyOpenButton.Text = "Open";
			PublicKeyOpenButton.Click += new EventHandler( OnOpenClick );
			// 
			// cPubCertPath
			// 
			PublicKeyPathText.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			PublicKeyPathText.Location = new System.Drawing.Point( 6, 19 );
			PublicKeyPathText.Name = "PublicKeyPathText";
			PublicKeyPathText.Size = new System.Drawing.Size( 400, 20 );
			PublicKeyPathText.TabIndex = 0;
			// 
			// bPubCertBrowse
			// 
			PublicKeyBrowseButton.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			PublicKeyBrowseButton.Location = new System.Drawing.Point( 412, 17 );
			PublicKeyBrowseButton.Name = "PublicKeyBrowseButton";
			PublicKeyBrowseButton.Size = new System.Drawing.Size( 75, 23 );
			PublicKeyBrowseButton.TabIndex = 1;
			PublicKeyBrowseButton.Text = "Browse...";
			PublicKeyBrowseButton.Click += new EventHandler( OnBrowseClick );
			// 
			// cSSHTab
			// 
			SshKeyTab.Controls.Add( SshFileGroup );
			SshKeyTab.Controls.Add( SshKeyGroup );
			SshKeyTab.Location = new System.Drawing.Point( 4, 22 );
			SshKeyTab.Name = "SshKeyTab";
			SshKeyTab.Size = new System.Drawing.Size( 580, 290 );
			SshKeyTab.TabIndex = 5;
			SshKeyTab.Text = "SSH Public Key";
			// 
			// cSSHKeyDataArea
			// 
			SshKeyGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			SshKeyGroup.Controls.Add( SshKeyText );
			SshKeyGroup.Location = new System.Drawing.Point( 3, 55 );
			SshKeyGroup.Name = "SshKeyGroup";
			SshKeyGroup.Size = new System.Drawing.Size( 574, 232 );
			SshKeyGroup.TabIndex = 1;
			SshKeyGroup.TabStop = false;
			SshKeyGroup.Text = "SSH Public Key Data";
			// 
			// cSSHKeyData
			// 
			SshKeyText.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom ) 
				| System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) ) );
			SshKeyText.Font = new System.Drawing.Font( "Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( ( System.Byte ) ( 0 ) ) );
			SshKeyText.Location = new System.Drawing.Point( 6, 19 );
			SshKeyText.Multiline = true;
			SshKeyText.Name = "SshKeyText";
			SshKeyText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			SshKeyText.Size = new System.Drawing.Size( 562, 207 );
			SshKeyText.TabIndex = 0;
			SshKeyText.ModifiedChanged += new EventHandler( OnSshKeyDataChanged );
			// 
			// cSSHSelectArea
			// 
			SshFileGroup.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			SshFileGroup.Controls.Add( SshOpenButton );
			SshFileGroup.Controls.Add( SshPathText );
			SshFileGroup.Controls.Add( SshBrowseButton );
			SshFileGroup.Location = new System.Drawing.Point( 3, 3 );
			SshFileGroup.Name = "SshFileGroup";
			SshFileGroup.Size = new System.Drawing.Size( 574, 46 );
			SshFileGroup.TabIndex = 0;
			SshFileGroup.TabStop = false;
			SshFileGroup.Text = "SSH Public Key";
			// 
			// cSSHOpenButton
			// 
			SshOpenButton.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			SshOpenButton.Location = new System.Drawing.Point( 493, 17 );
			SshOpenButton.Name = "SshOpenButton";
			SshOpenButton.Size = new System.Drawing.Size( 75, 23 );
			SshOpenButton.TabIndex = 2;
			SshOpenButton.Text = "Open";
			SshOpenButton.Click += new EventHandler( OnOpenClick );
			// 
			// cSSHPath
			// 
			SshPathText.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left ) 
				| System.Windows.Forms.AnchorStyles.Right ) );
			SshPathText.Location = new System.Drawing.Point( 6, 19 );
			SshPathText.Name = "SshPathText";
			SshPathText.Size = new System.Drawing.Size( 400, 20 );
			SshPathText.TabIndex = 0;
			// 
			// cSSHBrowse
			// 
			SshBrowseButton.Anchor = ( ( System.Windows.Forms.AnchorStyles ) ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right ) ) );
			SshBrowseButton.Location = new System.Drawing.Point( 412, 17 );
			SshBrowseButton.Name = "SshBrowseButton";
			SshBrowseButton.Size = new System.Drawing.Size( 75, 23 );
			SshBrowseButton.TabIndex = 1;
			SshBrowseButton.Text = "Browse...";
			SshBrowseButton.Click += new EventHandler( OnBrowseClick );
			// 
			// CertificateSelectorForm
			// 
			AcceptButton = OkBtn;
			CancelButton = CancelBtn;
			ClientSize = new System.Drawing.Size( 612, 369 );
			Controls.Add( MainTabControl );
			Controls.Add( OkBtn );
			Controls.Add( ClearBtn );
			Controls.Add( CancelBtn );
			FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			Name = "CertificateSelectorForm";
			StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			Text = "Select a Public Key or Certificate";
			MainTabControl.ResumeLayout( false );
			UserStoreTab.ResumeLayout( false );
			UserAccountGroup.ResumeLayout( false );
			UserCertificatesGroup.ResumeLayout( false );
			UserStoreGroup.ResumeLayout( false );
			SystemStoreTab.ResumeLayout( false );
			SystemCertificatesGroup.ResumeLayout( false );
			SystemStoreGroup.ResumeLayout( false );
			PfxTab.ResumeLayout( false );
			PfxCertificatesGroup.ResumeLayout( false );
			PfxFileGroup.ResumeLayout( false );
			PfxFileGroup.PerformLayout();
			PemTab.ResumeLayout( false );
			PemFileGroup.ResumeLayout( false );
			PemFileGroup.PerformLayout();
			PemKeyGroup.ResumeLayout( false );
			PemKeyGroup.PerformLayout();
			PpkTab.ResumeLayout( false );
			PpkFileGroup.ResumeLayout( false );
			PpkFileGroup.PerformLayout();
			PpkKeyGroup.ResumeLayout( false );
			PpkKeyGroup.PerformLayout();
			PublicKeyTab.ResumeLayout( false );
			PublicKeyDataGroup.ResumeLayout( false );
			PublicKeyDataGroup.PerformLayout();
			PublicKeyFileGroup.ResumeLayout( false );
			PublicKeyFileGroup.PerformLayout();
			SshKeyTab.ResumeLayout( false );
			SshKeyGroup.ResumeLayout( false );
			SshKeyGroup.PerformLayout();
			SshFileGroup.ResumeLayout( false );
			SshFileGroup.PerformLayout();
			ResumeLayout( false );
		}
		/// <summary>
		/// Drops only the list selections and selectedEntry. Text already loaded on the key and
		/// file tabs stays as it is.
		/// </summary>
		private void OnClearClick( object sender, EventArgs e ) {
			SystemCertificateList.SelectedItems.Clear();
			UserCertificateList.SelectedItems.Clear();
			PfxCertificateList.SelectedItems.Clear();
			selectedEntry = null;
			ClearBtn.Enabled = false;
		}
		/// <summary>
		/// Each tab change disables OK, so the user has to pick again on the new tab. Only the two
		/// store tabs reload. The other tabs keep what they last showed.
		/// </summary>
		private void OnTabChanged( object sender, EventArgs e ) {
			if ( DesignMode ) {
				return;
			}
			OkBtn.Enabled = false;
			if ( MainTabControl.SelectedTab == SystemStoreTab ) {
				LoadStores( 1, SystemStoreCombo );
			}
			else if ( MainTabControl.SelectedTab == UserStoreTab ) {
				LoadUserStores();
			}
		}
		/// <summary>
		/// This overload is ignored. Only the five-argument overload collects certificates.
		/// </summary>
		void ICertificateCallback.OnCertificate( byte[] data, string subject, string issuer, string serialNumber, int code, int index ) {}
		void ICertificateCallback.OnCertificate( byte[] data, string subject, string issuer, string serialNumber, bool hasPrivateKey ) {
			if ( !privateKeyMode || hasPrivateKey ) {
				// The handle takes its store type, store and password from the source's current
				// settings, so it points at whichever store OpenStore opened last.
				certificates.Add( new CertificateHandle( certificateSource.GetStoreType(), certificateSource.GetStore(), certificateSource.GetStorePassword(), subject ) );
			}
		}
		/// <summary>
		/// Status and error callbacks are ignored here.
		/// </summary>
		void ICertificateCallback.OnStatus( string text, int code, string description, int index ) {}
		void ICertificateCallback.OnError( int code, string description ) {}
		void ICertificateCallback.OnStoreName( string storeName ) {
			storeNames.Add( storeName );
		}
		protected CertificateHandle GetSelectedEntry() {
			return selectedEntry;
		}
		/// <summary>
		/// Works in two passes. The first chooses the tab for the entry's store type and runs
		/// OnTabChanged, which reloads that tab's store list. The second restores the entry on that
		/// tab. A store type not listed leaves the tab unchanged, and a null entry shows the system
		/// store tab. Any exception is shown in a message box and leaves the form as it stands.
		/// </summary>
		protected void ShowEntry( CertificateHandle entry ) {
			try {
				if ( entry != null ) {
					switch ( entry.GetStoreType() ) {
					case 0:
						MainTabControl.SelectedTab = UserStoreTab;
						break;
					case 1:
						MainTabControl.SelectedTab = SystemStoreTab;
						break;
					case 2:
						MainTabControl.SelectedTab = PfxTab;
						break;
					case 6:
						MainTabControl.SelectedTab = PemTab;
						break;
					case 14:
						MainTabControl.SelectedTab = PpkTab;
						break;
					case 8:
					case 9:
						MainTabControl.SelectedTab = PublicKeyTab;
						break;
					case 10:
					case 13:
						MainTabControl.SelectedTab = SshKeyTab;
						break;
					}
				} else {
					MainTabControl.SelectedTab = SystemStoreTab;
				}
				OnTabChanged( null, null );
				if ( entry != null ) {
					switch ( entry.GetStoreType() ) {
					case 0:
						// Choosing the entry's store (the first when it is not listed) lists that store
						// before the selection is made.
						UserStoreCombo.SelectedIndex = Math.Max( 0, UserStoreCombo.Items.IndexOf( CertificateConverter.BytesToText( entry.GetStore() ) ) );
						SelectCertificate( UserCertificateList, entry );
						break;
					case 1:
						SystemStoreCombo.SelectedIndex = Math.Max( 0, SystemStoreCombo.Items.IndexOf( CertificateConverter.BytesToText( entry.GetStore() ) ) );
						SelectCertificate( SystemCertificateList, entry );
						break;
					case 2:
						// The path and password go back into the text boxes before reopening the
						// file. If the reopen fails, for example because of a wrong password, the
						// catch below reports it.
						PfxPathText.Text = CertificateConverter.BytesToText( entry.GetStore() );
						PfxPasswordText.Text = entry.GetStorePassword();
						OpenStore( 2, PfxPathText.Text, PfxPasswordText.Text );
						ListCertificates( PfxCertificateList );
						SelectCertificate( PfxCertificateList, entry );
						break;
					case 6:
						ShowPemEntry( entry );
						break;
					case 14:
						ShowPpkEntry( entry );
						break;
					case 8:
					case 9:
						ShowPublicKeyEntry( entry );
						break;
					case 10:
					case 13:
						ShowSshKeyEntry( entry );
						break;
					}
				}
			} catch ( Exception ex ) {
				MessageBox.Show( this, ex.Message, "Error Reloading Certificate", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}
		/// <summary>
		/// With domain D and user U the label reads "D\U". When the domain is empty the label shows
		/// just U.
		/// </summary>
		private void LoadUserStores() {
			string domain = Environment.UserDomainName;
			string user = Environment.UserName;
			if ( domain.Length > 0 ) {
				currentUserLabel.Text = domain + "\\" + user;
			} else {
				currentUserLabel.Text = user;
			}
			LoadStores( 0, UserStoreCombo );
		}
		/// <summary>
		/// Only types 0 and 1 list anything; any other type leaves the combo empty. Setting
		/// SelectedIndex to 0 raises SelectedIndexChanged, and that opens and lists the first store
		/// straight away. storeNames is cleared on both sides of the listing, so names never carry
		/// over between calls.
		/// </summary>
		private void LoadStores( int storeType, ComboBox combo ) {
			storeNames.Clear();
			combo.Items.Clear();
			certificateSource.SetStoreType( storeType );
			switch ( storeType ) {
			case 0:
				certificateSource.ListUserStores();
				break;
			case 1:
				certificateSource.ListSystemStores();
				break;
			}
			foreach ( string storeName in storeNames ) {
				combo.Items.Add( storeName );
			}
			if ( combo.Items.Count > 0 ) {
				combo.SelectedIndex = 0;
			}
			storeNames.Clear();
		}
		/// <summary>
		/// The type and password must be set before OpenStore, because the source opens the store
		/// using those settings. The store text is converted to bytes for the call.
		/// </summary>
		private void OpenStore( int storeType, string store, string password ) {
			certificateSource.SetStoreType( storeType );
			certificateSource.SetStorePassword( password );
			certificateSource.OpenStore( CertificateConverter.TextToBytes( store ) );
		}
		private void OnUserStoreChanged( object sender, EventArgs e ) {
			// User and system stores are always opened with an empty password.
			OpenStore( 0, (string) ( (ComboBox) sender ).SelectedItem, "" );
			ListCertificates( UserCertificateList );
		}
		private void OnSystemStoreChanged( object sender, EventArgs e ) {
			OpenStore( 1, (string) ( (ComboBox) sender ).SelectedItem, "" );
			ListCertificates( SystemCertificateList );
		}
		/// <summary>
		/// Each row shows subject, issuer and formatted expiry, and its Tag holds the
		/// CertificateHandle. OnCertificateClick and SelectCertificate read that Tag back. The
		/// first row is selected automatically, which enables OK.
		/// </summary>
		private void ListCertificates( ListView list ) {
			list.Items.Clear();
			list.Focus();
			certificates.Clear();
			certificateSource.ListCertificates();
			foreach ( CertificateHandle entry in certificates ) {
				ListViewItem item = new ListViewItem();
				item.Text = entry.GetSubject();
				item.SubItems.Add( entry.GetIssuer() );
				item.SubItems.Add( FormatDate( entry.GetExpiry() ) );
				item.Tag = entry;
				list.Items.Add( item );
			}
			certificates.Clear();
			if ( list.Items.Count > 0 ) {
				SelectCertificate( list, (CertificateHandle) list.Items[0].Tag );
			}
		}
		/// <summary>
		/// A click on empty space selects nothing, so the earlier pick stays. UsePicked passes the
		/// new pick on to the source.
		/// </summary>
		private void OnCertificateClick( object sender, EventArgs e ) {
			ListView list = ( sender as ListView );
			if ( list != null && list.SelectedItems.Count > 0 ) {
				selectedEntry = (CertificateHandle) list.SelectedItems[0].Tag;
				certificateSource.UsePicked( selectedEntry );
				ClearBtn.Enabled = OkBtn.Enabled = true;
			}
		}
		/// <summary>
		/// Matches by subject through SameSubject, not by store. Every item is visited, so when
		/// several match, the last one becomes selectedEntry. When nothing matches, selectedEntry
		/// and the buttons stay as they were.
		/// </summary>
		private void SelectCertificate( ListView list, CertificateHandle target ) {
			list.SelectedItems.Clear();
			list.Focus();
			foreach ( ListViewItem item in list.Items ) {
				CertificateHandle candidate = (CertificateHandle) item.Tag;
				if ( CertificateConverter.SameSubject( target.GetSubject(), candidate.GetSubject() ) ) {
					item.Selected = true;
					item.Focused = true;
					selectedEntry = candidate;
					ClearBtn.Enabled = OkBtn.Enabled = true;
				}
			}
		}
		private void OnBrowseClick( object sender, EventArgs e ) {
			// The PFX Open button is wired to this handler. A confirmed file choice is opened and
			// listed at once, and any failure is treated as a password problem, which brings up
			// the prompt.
			if ( sender == PfxOpenButton ) {
				if ( BrowseForFile( PfxPathText, "PFX Files (*.pfx;*.p12)|*.pfx;*.p12" ) ) {
					try {
						OpenStore( 2, PfxPathText.Text, PfxPasswordText.Text );
						ListCertificates( PfxCertificateList );
					} catch ( Exception ) {
						PromptForPfxPassword();
					}
				}
			} else if ( sender == PublicKeyBrowseButton ) {
				BrowseForFile( PublicKeyPathText, "Certificate Files (*.cer;*.der)|*.cer;*.der" );
			} else if ( sender == SshBrowseButton ) {
				BrowseForFile( SshPathText, "SSH Public Key Files (*)|*" );
			} else if ( sender == PpkBrowseButton ) {
				BrowseForFile( PpkPathText, "PuTTY Private Key Files (*.ppk)|*.ppk" );
			} else {
				if ( privateKeyMode ) {
					BrowseForFile( PemPathText, "Private Key Files (*.pem;*.priv)|*.pem;*.priv" );
				} else {
					BrowseForFile( PemPathText, "Public Key Files (*.pem;*.pub)|*.pem;*.pub|Private Key Files (*.priv)|*.priv" );
				}
			}
		}
		/// <summary>
		/// Shows the prompt again after each failed open, until an open succeeds or the user
		/// cancels. Only a password that worked is copied back into the PFX password box.
		/// </summary>
		private void PromptForPfxPassword() {
			PasswordPromptDialog dialog = new PasswordPromptDialog();
			bool opened = false;
			while ( !opened ) {
				try {
					if ( DialogResult.OK == dialog.ShowDialog( this ) ) {
						OpenStore( 2, PfxPathText.Text, dialog.GetPassword() );
						ListCertificates( PfxCertificateList );
						opened = true;
					} else {
						break;
					}
				} catch {
					opened = false;
				}
			}
			if ( opened ) PfxPasswordText.Text = dialog.GetPassword();
			dialog.Dispose();
		}
		private bool BrowseForFile( TextBox target, string filter ) {
			// "All Files" is always added after the given filter. The target box is overwritten
			// only when the user confirms, and that case alone returns true.
			FileOpenDialog.Filter = filter + "|All Files (*.*)|*.*";
			if ( FileOpenDialog.ShowDialog() == DialogResult.OK ) {
				target.Text = FileOpenDialog.FileName;
				return true;
			}
			return false;
		}
		private void ShowPemEntry( CertificateHandle entry ) {
			PemPathText.Text = CertificateConverter.BytesToText( entry.GetStore() );
			PemPasswordText.Text = entry.GetStorePassword();
			// The box shows the private key first. The public key follows on a new line, but only
			// when it is not empty.
			PemKeyText.Text = entry.GetPrivateKey();
			string publicKey = CertificateConverter.BytesToText( entry.GetEncoded() );
			if ( publicKey.Length > 0 ) {
				PemKeyText.Text += "\r\n" + publicKey;
			}
			selectedEntry = entry;
			ClearBtn.Enabled = OkBtn.Enabled = true;
		}
		private void ShowPpkEntry( CertificateHandle entry ) {
			PpkPathText.Text = CertificateConverter.BytesToText( entry.GetStore() );
			PpkPasswordText.Text = entry.GetStorePassword();
			PpkKeyText.Text = entry.GetPrivateKey();
			string publicKey = CertificateConverter.BytesToText( entry.GetEncoded() );
			if ( publicKey.Length > 0 ) {
				PpkKeyText.Text += "\r\n" + publicKey;
			}
			selectedEntry = entry;
			ClearBtn.Enabled = OkBtn.Enabled = true;
		}
		private void OnPublicKeyDataChanged( object sender, EventArgs e ) {
			// ModifiedChanged fires whenever Modified flips, so this handler acts only when it
			// turned true after a user edit. Empty text clears the pick. Any other text is parsed
			// as one new handle.
			if ( PublicKeyDataText.Modified ) {
				try {
					string data = PublicKeyDataText.Text;
					if ( data.Length == 0 ) {
						ShowPublicKeyEntry( null );
					} else {
						ShowPublicKeyEntry( new CertificateHandle( CertificateConverter.TextToBytes( data ) ) );
					}
				} catch ( Exception ex ) {
					MessageBox.Show( this, ex.Message, "Error Parsing Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				}
			}
		}
		private void ShowPublicKeyEntry( CertificateHandle entry ) {
			if ( entry != null ) {
				// A type 8 entry is backed by a file, so its path and encoded data are shown. For
				// other types the key data itself is held as the store, so it goes in the data box
				// and the path is cleared.
				if ( entry.GetStoreType() == 8 ) {
					PublicKeyPathText.Text = CertificateConverter.BytesToText( entry.GetStore() );
					PublicKeyDataText.Text = CertificateConverter.BytesToText( entry.GetEncoded() );
				} else {
					PublicKeyPathText.Text = "";
					PublicKeyDataText.Text = CertificateConverter.BytesToText( entry.GetStore() );
				}
				ClearBtn.Enabled = OkBtn.Enabled = true;
			} else {
				ClearBtn.Enabled = OkBtn.Enabled = false;
			}
			// Resetting Modified lets the next user edit raise ModifiedChanged again. It also
			// stops the programmatic text change above from being taken as an edit.
			PublicKeyDataText.Modified = false;
			selectedEntry = entry;
		}
		private void OnSshKeyDataChanged( object sender, EventArgs e ) {
			if ( SshKeyText.Modified ) {
				try {
					string data = SshKeyText.Text;
					if ( data.Length == 0 ) {
						ShowSshKeyEntry( null );
					} else {
						// Pasted SSH data becomes a type 10 handle with an empty password and "*"
						// as the subject. A file opened with the Open button becomes type 13.
						ShowSshKeyEntry( new CertificateHandle( 10, CertificateConverter.TextToBytes( data ), "", "*" ) );
					}
				} catch ( Exception ex ) {
					MessageBox.Show( this, ex.Message, "Error Parsing SSH Public Key Data", MessageBoxButtons.OK, MessageBoxIcon.Hand );
				}
			}
		}
		private void ShowSshKeyEntry( CertificateHandle entry ) {
			if ( entry != null ) {
				SshKeyText.Text = CertificateConverter.BytesToText( entry.GetEncoded() );
				ClearBtn.Enabled = OkBtn.Enabled = true;
			} else {
				ClearBtn.Enabled = OkBtn.Enabled = false;
			}
			SshKeyText.Modified = false;
			selectedEntry = entry;
		}
		private void OnOpenClick( object sender, EventArgs e ) {
			// Each Open button builds a handle from the typed path and password. Errors from the
			// constructor or the display method are shown as "Error Opening File".
			try {
				if ( sender == PemOpenButton ) {
					ShowPemEntry( new CertificateHandle( 6, PemPathText.Text, PemPasswordText.Text, "*" ) );
				} else if ( sender == PpkOpenButton ) {
					ShowPpkEntry( new CertificateHandle( 14, PpkPathText.Text, PpkPasswordText.Text, "*" ) );
				} else if ( sender == PublicKeyOpenButton ) {
					ShowPublicKeyEntry( new CertificateHandle( PublicKeyPathText.Text ) );
				} else if ( sender == SshOpenButton ) {
					ShowSshKeyEntry( new CertificateHandle( 13, SshPathText.Text, "", "*" ) );
				}
			} catch ( Exception ex ) {
				MessageBox.Show( this, ex.Message, "Error Opening File", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}
		private void OnChangeUserClick( object sender, EventArgs e ) {
			try {
				UserAccountDialog dialog = new UserAccountDialog();
				dialog.SetResources( GetResources() );
				if ( dialog.ShowDialog( this ) == DialogResult.OK ) {
					userStore.SetUser( dialog.GetUser(), dialog.GetPassword() );
					LoadUserStores();
				}
			} catch ( Exception ex ) {
				// On any failure the user store goes back to its previous user before the error
				// message is shown.
				userStore.ResetUser();
				MessageBox.Show( this, ex.Message, "Failed User Change", MessageBoxButtons.OK, MessageBoxIcon.Hand );
			}
		}
		private void OnShowPasswordChanged( object sender, EventArgs e ) {
			if ( sender == ShowPasswordCheckBox ) {
				// Only the PFX password box follows this check box. The PEM and PPK password boxes
				// stay masked.
				PfxPasswordText.UseSystemPasswordChar = !ShowPasswordCheckBox.Checked;
			}
		}
		[SuppressMessage( "Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Eliminate risk at this stage." )]
		public System.Resources.ResourceManager GetResources() {
			return resources;
		}
		/// <summary>
		/// Fixes the culture FormatDate uses to parse, so expiry text is read the same way whatever
		/// the user's locale.
		/// </summary>
		private static System.IFormatProvider formatProvider = System.Globalization.CultureInfo.InvariantCulture;
	}
}
