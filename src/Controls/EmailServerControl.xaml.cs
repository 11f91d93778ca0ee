using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AutoMate.Constructs.v11;
using AutoMate.Resources.Triggers.Email;
using AutoMate.Triggers.Email.Binders;
using AutoMate.Triggers.Email.Clients;
using AutoMate.Triggers.Email.Constructs;
using AutoMate.Triggers.Email.Enums;
using AutoMate.Triggers.Email.Utilities;
using AutoMate.Triggers.UI.WPF;
using System.Threading.Tasks;
using AutoMate.Triggers.UI.WPF.Controls;

namespace AutoMate.Triggers.Email.UI.Controls
{
	/// <summary>
	/// Interaction logic for EmailServerControl.xaml
	/// </summary>
	public partial class EmailServerControl : UserControl
	{
		#region Constants

		/// <summary>
		/// This is the default port for SMTP
		/// </summary>
		public const string Default_SmtpPort = "25";
		/// <summary>
		/// This is the default port for Implicit SMTP
		/// </summary>
		public const string Default_SmtpImplicitPort = "465";

		/// <summary>
		/// This is the default port for IMAP
		/// </summary>
		public const string Default_ImapPort = "143";
		/// <summary>
		/// This is the default port for implicit IMAP
		/// </summary>
		public const string Default_ImapImplicitPort = "993";

		/// <summary>
		/// This is the defualt port for POP3
		/// </summary>
		public const string Default_Pop3Port = "110";
		/// <summary>
		/// This is the default port for implicit POP3
		/// </summary>
		public const string Default_Pop3ImplicitPort = "995";
		
		/// <summary>
		/// This is the default value for the appointments folder for Exchange 2007
		/// </summary>
		public const string Default_AppointmentFolder = "Calendar";

		/// <summary>
		/// This is the default value for the contacts folder for Exchange 2007
		/// </summary>
		public const string Default_ContactFolder = "Contacts";

		/// <summary>
		/// This is the default value for the tasks folder for Exchange 2007
		/// </summary>
		public const string Default_TaskFolder = "Tasks";

		/// <summary>
		/// This is the default value for the email folder for Exchange 2007
		/// </summary>
		public const string Default_EmailFolder = "Inbox";
		#endregion

        /// <summary>
		/// This is the time, in seconds , which a connection to the email server will be initialized
		/// </summary>
		public const string Default_Timeout = "60";
        /// <summary>
		/// This is the time, in minutes , which a connection to the EWS will be initialized
		/// </summary>
		public const string Default_ExchangeTimeout = "100";


        #region Private Members
        TriggerEditor _editor;

		bool _isInitialized;
		#endregion Private Members

		#region Public Properties
		/// <summary>
		/// Gets the trigger editor which contains this control
		/// </summary>
		private TriggerEditor Editor
            {
                // Resolved lazily because Parent is null until the control is placed in the tree.
                // A null result is not cached, so the walk repeats on the next access.
                get
                {
                    if (_editor != null)
                        return _editor;

                    DependencyObject parent = this.Parent;
                    while (parent != null && !(parent is TriggerEditor))
                        parent = LogicalTreeHelper.GetParent(parent);
                    return _editor = parent as TriggerEditor;
                }
            }

		public EmailServerBinder Binder
		{
			// The binder lives in DataContext, so assigning it also rebinds every input. The cast
			// throws if the DataContext holds any other type.
			get { return (EmailServerBinder)DataContext; }
			set { DataContext = value; }
		}
		#endregion Public Properties
		
		#region Constructor
		/// <summary>
		/// Default constructor
		/// </summary>
		public EmailServerControl()
		{
			_editor = null;

			_isInitialized = false;
			InitializeComponent();

			cmbProtocolType.ItemsSource = Enum.GetValues(typeof(GetEmailProtocol));
			cmbSecurity.ItemsSource = Enum.GetValues(typeof(SecurityType));
			cmbWebDavAuthTypes.ItemsSource = Enum.GetValues(typeof(WebDavAuthentication));
			// Discover selects the URL protocol by its value, so the items keep the enum's order.
			cmbExchangeUrlProtocol.ItemsSource = Enum.GetValues(typeof(EWSUrlProtocol));
			cmbProxyType.ItemsSource = Enum.GetValues(typeof(ProxyType));

			// POP3, the default protocol, has its authentication types loaded first;
			// CmbProtocolType_SelectionChanged switches the list with the protocol.
			LoadPop3Authentication();

			// _isInitialized is set only once the control has loaded, which lets the selection
			// handlers ignore events raised during construction.
			Loaded += EmailServerControl_Loaded;
		}

		private void EmailServerControl_Loaded(object sender, RoutedEventArgs e)
		{
			_isInitialized = true;
		}
        #endregion Constructor
        #region Public Methods
        /// <summary>
        /// Reports through the editor found by walking up the tree. ExchangeOnlineModern requires
        /// the tenant ID, client ID and client secret, like Validate(TriggerEditor). Throws if no
        /// protocol is selected.
        /// </summary>
        public bool Validate()
		{
			GetEmailProtocol protocol = (GetEmailProtocol)Enum.Parse(typeof(GetEmailProtocol), cmbProtocolType.SelectedValue.ToString());
			if (protocol == GetEmailProtocol.WebDav)
			{
				// Validate Email Address
				if (!Editor.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) return false;

				// Validate Web Dav Server
				if (!Editor.Validate(txtWebDavServer, !String.IsNullOrEmpty(txtWebDavServer.Text), R.ErrorEmailMissingServer)) return false;

				WebDavAuthentication authType = (WebDavAuthentication)Enum.Parse(typeof(WebDavAuthentication), cmbWebDavAuthTypes.SelectedValue.ToString());
				// Default credentials use the current Windows account, so the domain, user name
				// and password are only checked for the other authentication types.
				if (authType != WebDavAuthentication.DefaultCredentails)
				{
					// Validate Web Dav Domain Name
					if (!Editor.Validate(txtWebDavDomainName, !String.IsNullOrEmpty(txtWebDavDomainName.Text), R.ErrorEmailMissingDomainName)) return false;

					// Validate Web Dav Username
					if (!Editor.Validate(txtWebDavUserName, !String.IsNullOrEmpty(txtWebDavUserName.Text), R.ErrorEmailMissingUserName)) return false;

					// Validate Web Dav Password
					if (!Editor.Validate(txtWebDavPassword, !String.IsNullOrEmpty(txtWebDavPassword.Password), R.ErrorEmailMissingPassword)) return false;
				}
			}
			else if (protocol == GetEmailProtocol.ExchangeOnlineModern)
			{
				// Validate Email Address
				if (!Editor.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) return false;

				// Validate Tenant Id
				if (!Editor.Validate(txtEWSOnlineTenantId, !String.IsNullOrEmpty(txtEWSOnlineTenantId.Text), R.ErrorEmailMissingTenantId)) return false;

				// Validate ClientId
				if (!Editor.Validate(txtEWSOnlineClientId, !String.IsNullOrEmpty(txtEWSOnlineClientId.Text), R.ErrorEmailMissingClientId)) return false;

				// Validate Client Secret
				if (!Editor.Validate(txtEWSOnlineClientSecret, !String.IsNullOrEmpty(txtEWSOnlineClientSecret.Text), R.ErrorEmailMissingClientSecret)) return false;
			}
			else
			{
				// Validate Email Address
				if (!Editor.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) return false;

				// Validate Exchange Username
				if (!Binder.EWSUseDefault)
				{
					if (!Editor.Validate(txtExchangeUserName, !String.IsNullOrEmpty(txtExchangeUserName.Text), R.ErrorEmailMissingUserName)) return false;

					// Validate Exchange Password
					if (!Editor.Validate(txtExchangePassword, !String.IsNullOrEmpty(txtExchangePassword.Password), R.ErrorEmailMissingPassword)) return false;
				}

				// Validate Exchange Server
				if (!Binder.AutoDiscover)
				{
					if (!Editor.Validate(txtExchangeServer, !String.IsNullOrEmpty(txtExchangeServer.Text), R.ErrorEmailMissingServer)) return false;
				}
			}
			// Validate Current Folder
			if (!Editor.Validate(txtCurrentFolder, !String.IsNullOrEmpty(txtCurrentFolder.Text), R.ErrorEmailMissingCurrentFolder)) return false;

			//Validate Proxy
			ProxyType proxyType = (ProxyType)Enum.Parse(typeof(ProxyType), cmbProxyType.SelectedValue.ToString());
			// With the IE proxy setting, the server and port are taken from the system, so they
			// are only required for the other proxy types.
			if (proxyType != ProxyType.IE)
			{
				// Validate Proxy Server
				if (!Editor.Validate(txtProxyServer, !String.IsNullOrEmpty(txtProxyServer.Text), R.ErrorEmailMissingProxyServer)) return false;
				// Validate Proxy Port
				if (!Editor.Validate(txtProxyPort, !String.IsNullOrEmpty(txtProxyPort.Text), R.ErrorEmailMissingProxyPort)) return false;
			}
			return true;
		}

		/// <summary>
		/// Same checks as Validate() but reports through the given editor instead of searching the
		/// logical tree. Checks stop at the first missing field, so only one error is shown at a
		/// time.
		/// </summary>
		public bool Validate(TriggerEditor parent)
		{
			GetEmailProtocol protocol = (GetEmailProtocol)Enum.Parse(typeof(GetEmailProtocol), cmbProtocolType.SelectedValue.ToString());
			if (protocol == GetEmailProtocol.WebDav)
			{
				// Validate Email Address
				if (!parent.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) return false;

				// Validate Web Dav Server
				if (!parent.Validate(txtWebDavServer, !String.IsNullOrEmpty(txtWebDavServer.Text), R.ErrorEmailMissingServer)) return false;

				WebDavAuthentication authType = (WebDavAuthentication)Enum.Parse(typeof(WebDavAuthentication), cmbWebDavAuthTypes.SelectedValue.ToString());
				if (authType != WebDavAuthentication.DefaultCredentails)
				{
					// Validate Web Dav Domain Name
					if (!parent.Validate(txtWebDavDomainName, !String.IsNullOrEmpty(txtWebDavDomainName.Text), R.ErrorEmailMissingDomainName)) return false;

					// Validate Web Dav Username
					if (!parent.Validate(txtWebDavUserName, !String.IsNullOrEmpty(txtWebDavUserName.Text), R.ErrorEmailMissingUserName)) return false;

					// Validate Web Dav Password
					if (!parent.Validate(txtWebDavPassword, !String.IsNullOrEmpty(txtWebDavPassword.Password), R.ErrorEmailMissingPassword)) return false;
				}
			}

            else if (protocol == GetEmailProtocol.ExchangeOnlineModern)
            {
                // Validate Email Address
                if (!parent.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) return false;

                // Validate Tenant Id
                if (!parent.Validate(txtEWSOnlineTenantId, !String.IsNullOrEmpty(txtEWSOnlineTenantId.Text), R.ErrorEmailMissingTenantId)) return false;

                // Validate ClientId
                if (!parent.Validate(txtEWSOnlineClientId, !String.IsNullOrEmpty(txtEWSOnlineClientId.Text), R.ErrorEmailMissingClientId)) return false;

                // Validate Client Secret
                if (!parent.Validate(txtEWSOnlineClientSecret, !String.IsNullOrEmpty(txtEWSOnlineClientSecret.Text), R.ErrorEmailMissingClientSecret)) return false;

            }
			else
			{
				// Validate Email Address
				if (!parent.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) return false;

				// Validate Exchange Username
				if (!Binder.EWSUseDefault)
				{
					if (!parent.Validate(txtExchangeUserName, !String.IsNullOrEmpty(txtExchangeUserName.Text), R.ErrorEmailMissingUserName)) return false;

					// Validate Exchange Password
					if (!parent.Validate(txtExchangePassword, !String.IsNullOrEmpty(txtExchangePassword.Password), R.ErrorEmailMissingPassword)) return false;
				}

				// Validate Exchange Server
				if (!Binder.AutoDiscover)
				{
					if (!parent.Validate(txtExchangeServer, !String.IsNullOrEmpty(txtExchangeServer.Text), R.ErrorEmailMissingServer)) return false;
				}
			} 
			// Validate Current Folder
			if (!parent.Validate(txtCurrentFolder, !String.IsNullOrEmpty(txtCurrentFolder.Text), R.ErrorEmailMissingCurrentFolder)) return false;

			//Validate Proxy
			ProxyType proxyType = (ProxyType)Enum.Parse(typeof(ProxyType), cmbProxyType.SelectedValue.ToString());
			if (proxyType != ProxyType.IE)
			{
				// Validate Proxy Server
				if (!parent.Validate(txtProxyServer, !String.IsNullOrEmpty(txtProxyServer.Text), R.ErrorEmailMissingProxyServer)) return false;
				// Validate Proxy Port
				if (!parent.Validate(txtProxyPort, !String.IsNullOrEmpty(txtProxyPort.Text), R.ErrorEmailMissingProxyPort)) return false;
			}
			return true;
		}

		/// <summary>
		/// All three password boxes are filled from the one stored Password, since only the box for
		/// the active protocol is read back in Save.
		/// </summary>
		public void Load()
		{
			txtPassword.Password = Binder.Password;
			txtWebDavPassword.Password = Binder.Password;
			txtExchangePassword.Password = Binder.Password;
			txtPassphrase.Password = Binder.Passphrase;
			txtProxyPassword.Password = Binder.ProxyPassword;
		}

		/// <summary>
		/// Writes back only the password box that belongs to the stored protocol. The passphrase is
		/// saved only for protocols other than WebDAV and Exchange. ExchangeOnlineModern takes the
		/// general branch here, so it saves txtPassword.
		/// </summary>
		public void Save()
		{
			if (Binder.ProtocolType == GetEmailProtocol.WebDav)
				Binder.Password = txtWebDavPassword.Password;
			else if (Binder.ProtocolType == GetEmailProtocol.Exchange)
				Binder.Password = txtExchangePassword.Password;
			else
			{
				Binder.Password = txtPassword.Password;
				Binder.Passphrase = txtPassphrase.Password;
			}

			Binder.ProxyPassword = txtProxyPassword.Password;
		}
		#endregion Public Methods

		#region Private Methods
		/// <summary>
		/// Loads the Authentications into the combo box
		/// </summary>
		private void LoadImapAuthentication()
		{
			cmbAuthTypes.ItemsSource = Utility.GetImapAuthentication();
		}

		/// <summary>
		/// Loads the Authentications into the combo box
		/// </summary>
		private void LoadPop3Authentication()
		{
			cmbAuthTypes.ItemsSource = Utility.GetPop3Authentication();

		}

		/// <summary>
		/// Sets the value of the port to the default of the IMAP or POP3 protocol for the chosen
		/// security. Other protocols keep the port as it is.
		/// </summary>
		private void SetPort()
		{
			GetEmailProtocol protocol = (GetEmailProtocol)Enum.Parse(typeof(GetEmailProtocol), cmbProtocolType.SelectedValue.ToString());
			bool isImplicit = SecurityType.Implicit.Equals(cmbSecurity.SelectedValue);
			if (protocol == GetEmailProtocol.Imap)
				txtPort.Text = isImplicit ? Default_ImapImplicitPort : Default_ImapPort;
			else if (protocol == GetEmailProtocol.Pop3)
				txtPort.Text = isImplicit ? Default_Pop3ImplicitPort : Default_Pop3Port;
		}
		#endregion Private Methods
		
		#region Controls Events
		private void CmbProtocolType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged can fire while XAML sets up the combo boxes before Loaded. This
			// guard skips those calls so the initial values are not treated as a user change.
			if (!_isInitialized)
				return;

			GetEmailProtocol protocol = (GetEmailProtocol)Enum.Parse(typeof(GetEmailProtocol), cmbProtocolType.SelectedValue.ToString());
			// Only the folder-based protocols enable the folder entry. No case disables it, so
			// once enabled it stays enabled after switching to another protocol.
			switch (protocol)
			{
				case GetEmailProtocol.Exchange:
				case GetEmailProtocol.WebDav:
				case GetEmailProtocol.ExchangeOnlineModern:
					lblCurrentFolder.IsEnabled = true;
					txtCurrentFolder.IsEnabled = true;
					break;
				case GetEmailProtocol.Imap:
					LoadImapAuthentication();
					break;
				case GetEmailProtocol.Pop3:
					LoadPop3Authentication();
					break;
			}

			SetPort();
        }
        private void CmbSecurity_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (!_isInitialized)
				return;

			SetPort();
		}

        /// <summary>
        /// Async so the window stays responsive while auto-discovery runs on a worker thread. The
        /// email address is always required, and the Exchange user name and password only when
        /// default credentials are off. A failed check returns before the button or cursor are
        /// touched, so nothing has to be restored.
        /// </summary>
        private async void BtnDiscover_Click(object sender, RoutedEventArgs e)
		{
			if (!Editor.Validate(txtEmailAddress, !String.IsNullOrEmpty(txtEmailAddress.Text), R.ErrorEmailMissingEmailAddress)) return;
			if (!Binder.EWSUseDefault)
			{
				if (!Editor.Validate(txtExchangeUserName, !String.IsNullOrEmpty(txtExchangeUserName.Text), R.ErrorEmailMissingUserName)) return;
				if (!Editor.Validate(txtExchangePassword, !String.IsNullOrEmpty(txtExchangePassword.Password), R.ErrorEmailMissingPassword)) return;
			}

			try
			{
				btnDiscover.IsEnabled = false;
				Mouse.OverrideCursor = Cursors.AppStarting;
				EmailConstruct construct = new EmailConstruct
				{
					EmailAddress = txtEmailAddress.Text,
					UseAutoDiscovery = true,
					AllowRedirection = true,
					IgnoreServerCertificate = chbIgnoreCertificate.IsChecked == true
				};
				if (Binder.Impersonate) construct.Impersonate = true;
				if (Binder.EWSUseDefault)
				{
					construct.AuthenticationType = WebDavAuthentication.DefaultCredentails.ToString();
				}
				else
				{
					construct.AuthenticationType = WebDavAuthentication.Basic.ToString();
					construct.UserName = txtExchangeUserName.Text;
					construct.Password = txtExchangePassword.Password;
					construct.DomainName = txtExchangeDomainName.Text;
				}
				// Discovery runs off the UI thread and fills construct.ExternalEWSUrl in place.
				// After the await, execution is back on the UI thread, so the result can be
				// written straight into the controls.
				await Task.Factory.StartNew(() =>
				{
					Discover.AutoDiscoverEWSUrl(construct);
				});
				// An empty or whitespace-only URL means discovery found nothing. The server box is
				// then flagged with the auto-discovery error instead of being cleared.
				if (!string.IsNullOrWhiteSpace(construct.ExternalEWSUrl)) {
					EWSUrlConstruct ewsConstruct = Utility.BuildEWSUrlConstruct(construct.ExternalEWSUrl);
					// The parsed protocol's numeric value is used as the combo index, so the item
					// order in cmbExchangeUrlProtocol must match the order of that enum.
					cmbExchangeUrlProtocol.SelectedIndex = (int)ewsConstruct.Protocol;
					txtExchangeServer.Text = ewsConstruct.Server;
				}
				else
				{
					if (!Editor.Validate(txtExchangeServer, false, R.ErrorAutoDiscoveryFailed1)) return;
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			finally
			{
				// The cursor and button are restored on every exit path, including the early
				// return after a failed discovery and any exception shown in the message box.
				Mouse.OverrideCursor = null;
				btnDiscover.IsEnabled = true;
			}
		}

        /// <summary>
        /// Runs synchronously on the UI thread, so the window is unresponsive until Connect and
        /// Test finish. Only the Exchange Online fields and the email address are sent; every other
        /// setting on the panel is ignored.
        /// </summary>
        private void btnTest_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				Cursor = Cursors.Wait;
                var construct = new EmailConstruct
				{
					ProtocolType = GetEmailProtocol.ExchangeOnlineModern,
					EmailAddress = txtEmailAddress.Text,
					TenantId = txtEWSOnlineTenantId.Text,
					ClientId = txtEWSOnlineClientId.Text,
					ClientSecret = txtEWSOnlineClientSecret.Text
				};

				ExchangeClient exchange = new ExchangeClient(construct);
				exchange.Connect();

				// Test returning false falls through to the failure message; an exception shows it
				// with the exception's message. The cursor is reset before each dialog opens.
				if (exchange.Test())
				{
					Cursor = null;
					MessageBox.Show(R.TestSuccess, R.TestWindowTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
					return;
				}
			}
			catch (Exception ex)
			{
				Cursor = null;
				MessageBox.Show(R.TestFailed + Environment.NewLine + ex.Message, R.TestWindowTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return;
			}
			MessageBox.Show(R.TestFailed, R.TestWindowTitle, MessageBoxButton.OK, MessageBoxImage.Asterisk);
			Cursor = null;
		}
		#endregion Controls Events
    }
}
