using System;
using pclibCS.Database.Model;
using pclibCS.Generated.GeneratedTables;
using pclibCS.Utilities;

namespace serverModelLib.Model {
	/// <summary>
	/// Mail-server settings row: server, port, authentication type, credentials, sender, domain and
	/// a verify value. Edits to a read-only instance are silently dropped.
	/// </summary>
	public class SMTP_CLIENT: EntityBase<GenDbSMTP_CLIENT, SMTP_CLIENT> {

		///
		/// smtp_server
		///
		public string smtp_server {
			get { return GetStringColumnValue(_row.smtp_server); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("smtp_server", value);
				this.OnPropertyChanged("smtp_server");
			}
		}

		///
		/// port
		///
		public int port {
			// The port is stored as a plain int. This code checks no range, so the value written
			// is kept as given.
			get { return _row.port; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("port", value);
				this.OnPropertyChanged("port");
			}
		}

		///
		/// auth_type
		///
		public GenSMTP_AUTH_TYPE auth_type {
			get { return _row.auth_type; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("auth_type", value);
				this.OnPropertyChanged("auth_type");
			}
		}

		///
		/// username
		///
		public string username {
			get { return GetStringColumnValue(_row.username); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("username", value);
				this.OnPropertyChanged("username");
			}
		}

		///
		/// password
		///
		public string password {
			// The password is held and returned exactly as the column stores it. No transformation
			// happens in this class.
			get { return GetStringColumnValue(_row.password); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("password", value);
				this.OnPropertyChanged("password");
			}
		}

		///
		/// from_url
		///
		public string from_url {
			get { return GetStringColumnValue(_row.from_url); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("from_url", value);
				this.OnPropertyChanged("from_url");
			}
		}

		///
		/// domain
		///
		public string domain {
			get { return GetStringColumnValue(_row.domain); }
			set {
				if (IsReadOnly) return;
				UpdateColumn("domain", value);
				this.OnPropertyChanged("domain");
			}
		}

		///
		/// verify
		///
		public int verify {
			get { return _row.verify; }
			set {
				if (IsReadOnly) return;
				UpdateColumn("verify", value);
				this.OnPropertyChanged("verify");
			}
		}


				
		///
		///This is the constructor that is used internally for creating new SMTP_CLIENT objects.  This is not supposed to be used by third party code.
		///
		internal SMTP_CLIENT(ServerModel model, ModelMapper mapper): base(model, mapper) { 
			// Defaults are set before binding, so a new settings row starts without raising change
			// events.
			this.setDefaultValues();
			this.bindEvents();
		}

		///
		///This is the constructor that is used internally for creating SMTP_CLIENT objects when loading from the database.  This is not supposed to be used by third party code.
		///
		internal SMTP_CLIENT(ServerModel model, ModelMapper mapper, GenDbSMTP_CLIENT row): base(model, mapper, row) {	
			// A loaded row keeps its stored settings, because setDefaultValues runs only for new
			// rows.
			this.bindEvents();
		}

		///
		///This sets the default values of the freshly created object
		///
		private void setDefaultValues() {
		}

		///
		///This defines the database type of this object so it can be saved into and loaded from the database
		///
		public static new Type RowType = typeof(GenDbSMTP_CLIENT);
	}
}
