namespace AppLib.Connect
{
    /// <summary>
    /// The user of the last connection, kept in its config file.
    /// </summary>
    public class ConnectRepository
    {
        private readonly string _fileName;
        private string _user;

        public ConnectRepository(string fileName)
        {
            _fileName = fileName;
        }

        public string User
        {
            get { return _user; }
            set { _user = value; }
        }

        public void LoadFromFile()
        {
            Serializer.Deserialize(_fileName, ref _user);
        }

        public void SaveToFile()
        {
            Serializer.Serialize(_fileName, _user);
        }
    }

    /// <summary>
    /// The host and port of the last connection, kept in its config file.
    /// </summary>
    public class ConnectTcpRepository
    {
        private readonly string _fileName;
        private Address _address = new Address();

        public ConnectTcpRepository(string fileName)
        {
            _fileName = fileName;
        }

        public class Address
        {
            public string Host { get; set; }
            public int Port { get; set; }
        }

        public Address Connection
        {
            get { return _address; }
        }

        public void LoadFromFile()
        {
            Serializer.Deserialize(_fileName, ref _address);
        }

        public void SaveToFile()
        {
            Serializer.Serialize(_fileName, _address);
        }
    }
}
