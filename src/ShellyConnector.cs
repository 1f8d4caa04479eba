/*
 * Controls a networked relay device over plain HTTP as one implementation of the DeviceConnection
 * contract. Connecting probes relay 0, and unlocking a door switches a relay on, with an optional
 * auto-off timer. Other calls read firmware and model text from the settings endpoint, reboot the
 * device or probe it for reachability. Relay commands build their own SHA-256 HTTP Digest header
 * from a challenge (realm, nonce, algorithm, qop) that ConnectEthernet or GetAuthParameters stores
 * in fields, plus a nonce count that rises with each signed request; the other requests hand
 * authentication to NetworkCredential. Most of the contract's user, fingerprint, log and display
 * operations have no counterpart here: they either report success at once or throw inside their
 * own try, store an error code and raise ErrorConnectingDevice before returning a fixed value.
 */
using DeviceConnections;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Text;
using System.Collections;
using System.Data;
using AccessUtils;

namespace ShellyConnector
{
    /// <summary>
    /// Keeps one device's Digest challenge and nonce count in instance fields next to the address,
    /// port and credentials held by the base class, so every configured device needs its own
    /// instance to keep its own challenge and count.
    /// </summary>
    public class ShellyConnector : DeviceConnection
    {
        /// <summary>
        /// Every request method overwrites this just before sending, so it only ever holds the URL
        /// of the latest request made through this instance.
        /// </summary>
        private string _requestUrl = null;
        /// <summary>
        /// The realm, nonce, algorithm and qop fields hold the latest Digest challenge and stay
        /// null until a 401 reply has been parsed. Until then OpenRelay signs with empty values,
        /// and a 401 reply to that triggers the challenge refresh there.
        /// </summary>
        private string _realm ;
        private string _nonce ;
        private string _algorithm ;
        private string _qop ;
        /// <summary>
        /// Digest nonce count: 1 after construction and after every newly parsed challenge, raised
        /// by one after each signed relay request, and written as 8 digits into the nc field of the
        /// header.
        /// </summary>
        private int _nc;
        /// <summary>
        /// Passes every setting to the base class unchanged except two base flags right after the
        /// password, which are always false for this device type. It then sets both device type
        /// enums and starts the nonce count at 1.
        /// </summary>
        public ShellyConnector(string idDevice, string name, string location, string ip, int port, bool enable,
                               string communicationLogin, string communicationPassword, bool timeDevice,
                               bool accessDevice, bool deleteMovimentsAfterImport, bool isIntegrated, bool needCardConversion,
                               bool needSentTwoCards, int numberToAddTwoCards, bool useGroups, int addHoursInDaylightSavings, int deviceTimeZone,
                               int valueAddInSummerTime, bool timeAndAccessMovementDefinedInDevice, bool exclusiveTaskDevice, int secondsToIgnoreMovementsFromIntegrationDevice, bool realTimeMovs) : base(idDevice, name, location, ip, port, enable,
                                                                                           communicationLogin, communicationPassword, false, false, timeDevice, accessDevice,
                                                                                           deleteMovimentsAfterImport, isIntegrated, needCardConversion, needSentTwoCards,
                                                                                           numberToAddTwoCards, useGroups, addHoursInDaylightSavings, deviceTimeZone, valueAddInSummerTime,
                                                                                           timeAndAccessMovementDefinedInDevice, exclusiveTaskDevice, secondsToIgnoreMovementsFromIntegrationDevice, realTimeMovs)
        {
            _deviceType = DevicesType.Shelly;
            _timeTrackDeviceType = TimeTrackDevicesType.Shelly;
            _nc= 1;
        }

        // Método para obter os parâmetros de autenticação via requisição WWW-Authenticate
        private bool GetAuthParameters()
        {
            // Any status other than 401, or a 401 without a WWW-Authenticate header, returns
            // false. A network failure, a null parameter string or an absent key throws, and the
            // catch logs it and returns false.
            try
            {
                // The challenge is always requested from relay 0, whatever relay the caller is
                // about to switch.
                _requestUrl = $"http://{_ip}:{_port}/relay/0";
                
                // A new HttpClient with the default 100-second timeout, so an unreachable device
                // can block this call far longer than the 5 seconds OpenRelay allows for the
                // command itself.
                using (var client = new System.Net.Http.HttpClient())
                {
                    // Inicia uma requisição sem autenticação para que o servidor retorne os parâmetros de autenticação
                    var response = client.GetAsync(_requestUrl).Result;

                    // Extrair os headers de autenticação necessários (realm, nonce, algorithm, qop)
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // Only the first challenge header is used when the device offers several.
                        var authHeader = response.Headers.WwwAuthenticate.FirstOrDefault();
                        if (authHeader != null)
                        {
                            // Splits the header parameter on commas and each piece on '='. The
                            // first part becomes the key and the second, stripped of quotes, the
                            // value; for example realm="dev", nonce="abc" gives realm mapped to
                            // dev and nonce mapped to abc. A repeated key makes ToDictionary
                            // throw, which the catch turns into false.
                            var parameters = authHeader.Parameter.Split(',')
                                .Select(p => p.Trim())
                                .ToDictionary(p => p.Split('=')[0], p => p.Split('=')[1].Trim('"'));

                            // The fields are assigned one at a time, so when a later key such as
                            // qop is missing, the earlier fields have already taken the new values
                            // before the lookup throws.
                            _realm = parameters["realm"];
                            _nonce = parameters["nonce"];
                            _algorithm = parameters["algorithm"];
                            _qop = parameters["qop"];
                            
                            // True only when all four values were read; a new nonce starts a new
                            // count sequence, so the count goes back to 1.
                            _nc = 1;
                            return true;
                        }
                    }
                }
                
                // Reached when there is no 401 or no header; the stored challenge and count keep
                // their previous values.
                return false;
            }
            catch (Exception ex)
            {
                // Only a log entry is written; _lastError and _lastErrorString are left alone, so
                // callers see nothing but the false result.
                LogMessage($"Erro ao obter parâmetros de autenticação: {ex.Message}", ex);
                return false;
            }
        }

        public override bool ConnectEthernet()
        {
            // Only Connected is cleared here. The value returned is _connected, which this method
            // sets on success but never clears.
            Connected = false;
            try
            {
                LogMessage("Tentando conectar ao dispositivo Shelly com IP: " + _ip);

                // An unauthenticated GET on relay 0 serves both as the reachability probe and as
                // the request that draws the authentication challenge.
                _requestUrl = $"http://{_ip}:{_port}/relay/0";
                
                // The client is disposed when the using block ends, so only the parsed challenge
                // fields outlive this call.
                using (var client = new System.Net.Http.HttpClient())
                {
                  
                    // Inicia uma requisição sem autenticação para que o servidor retorne os parâmetros de autenticação
                    var response = client.GetAsync(_requestUrl).Result;

                    // Extrair os headers de autenticação necessários (realm, nonce, algorithm, qop)
                    if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        var authHeader = response.Headers.WwwAuthenticate.FirstOrDefault();
                        if (authHeader != null)
                        {
                            // Same parsing as GetAuthParameters. Here a malformed header or a
                            // missing key throws into the catch below, which records a connect
                            // error even though the device answered.
                            var parameters = authHeader.Parameter.Split(',')
                                .Select(p => p.Trim())
                                .ToDictionary(p => p.Split('=')[0], p => p.Split('=')[1].Trim('"'));

                            _realm = parameters["realm"];
                            _nonce = parameters["nonce"];
                            _algorithm = parameters["algorithm"];
                            _qop = parameters["qop"];
                            // Resetting the count makes the first request signed with this nonce
                            // carry nc=00000001.
                            _nc = 1;
                            LogMessage($"Parâmetros de autenticação obtidos: realm={_realm}, nonce={_nonce}, algorithm={_algorithm}, qop={_qop}");
                        }
                    }
                    
                    // Any HTTP answer counts as connected, including 200, 404 or 500; only an
                    // exception such as a refused connection or a timeout makes the connect fail.
                    // Without a 401 the stored challenge keeps its previous values.
                    Connected = true;
                    // The two flags are set together because both are read: CheckConnection tests
                    // Connected, while FirmwareVersion and ProductCode test _connected.
                    _connected = true;
                    LogMessage("Conexão com Shelly estabelecida: " + _ip);
                }
            }
            catch (Exception ex)
            {
                // The error code and text are stored for GetStringFromLastError users, but no
                // ErrorConnectingDevice event is raised here, unlike a failed Restart.
                _lastError = LastError.LE_CONNECT_ERROR;
                _lastErrorString = GetStringFromLastError() + "\n" + ex.Message + "\nSource : " + ex.Source;
                LogMessage($"Erro ao conectar ao dispositivo Shelly: {_ip}", ex);
            }

            // After an exception this returns whatever _connected held before the call, because
            // the catch does not change it.
            return _connected;
        }

        public override bool Disconnect()
        {
            // No request is sent: disconnecting only clears both flags, and the stored challenge
            // and nonce count are kept for later relay commands.
            Connected = false;
            _connected = false;
            return true;
        }

        public override bool Restart(string idDevices)
        {
            try
            {
                // idDevices is not read; the reboot always goes to this instance's address and
                // port.
                LogMessage("Reiniciando dispositivo Shelly: " + _ip);
                
                // Endpoint para reiniciar o dispositivo Shelly
                _requestUrl = $"http://{_ip}:{_port}/reboot";
                
                // HttpWebRequest answers the device's authentication challenge itself from the
                // NetworkCredential, unlike OpenRelay, which builds its Digest header by hand.
                var request = (HttpWebRequest)WebRequest.Create(_requestUrl);
                
                // Credentials are attached only when both login and password are non-empty;
                // otherwise the request is sent without them.
                if (!string.IsNullOrEmpty(_communicationLogin) && !string.IsNullOrEmpty(_communicationPassword))
                {
                    request.Credentials = new NetworkCredential(_communicationLogin, _communicationPassword);
                }
                
                request.Method = "GET";
                
                // GetResponse throws a WebException for error statuses as well as for network
                // failures, so only a success status reaches the log line and the flag reset
                // below.
                using (var response = request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            string result = reader.ReadToEnd();
                            LogMessage("Comando de reinicialização enviado, Resposta: " + result);
                        }
                    }
                }
                
                // The device is going down, so both flags are cleared and anything that checks
                // them has to connect again afterwards.
                Connected = false;
                _connected = false;
                
                return true;
            }
            catch (Exception ex)
            {
                // A failed reboot stores LE_RESTART_ERROR and, unlike a failed connect, also
                // raises ErrorConnectingDevice with the device id, name, address, time and error
                // text.
                _lastError = LastError.LE_RESTART_ERROR;
                _lastErrorString = GetStringFromLastError() + "\n" + ex.Message;
                LogMessage("Erro ao reiniciar dispositivo Shelly: " + _ip, ex);
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool Restart()
        {
            // Uses this instance's own id, which the overload does not read.
            return Restart(_idDevice);
        }

        public override bool UnlockDoor(string idDevices, int delay, int doorNumber, bool manualClosing)
        {
            try
            {
                // doorNumber is taken as one-based here; OpenRelay maps it to the zero-based relay
                // index.
                LogMessage("Acionando porta/relé " + doorNumber + " no dispositivo Shelly: " + _ip);
                
                // Always switches the relay on. With manualClosing no timer is sent and the relay
                // stays on; otherwise delay becomes the auto-off timer value.
                return OpenRelay(doorNumber, true, manualClosing, delay);
            }
            catch (Exception ex)
            {
                // OpenRelay catches its own exceptions and returns false, so a failed command
                // reaches the caller through the return on the line above. This block sets only
                // the error text and leaves _lastError as it was.
                _lastErrorString = GetStringFromLastError() + "\n" + ex.Message;
                LogMessage("Erro ao acionar porta/relé no dispositivo Shelly: " + _ip, ex);
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Builds the relay URL, signs it with Digest when credentials exist, sends it with a
        /// 5-second timeout and, on a 401, refreshes the challenge and tries once more. openOrClose
        /// chooses on or off, manualOpen drops the timer, time is the timer value and
        /// renewChallenge allows that single retry.
        /// </summary>
        private bool OpenRelay(int relayIndex, bool openOrClose, bool manualOpen, int time, bool renewChallenge = true)
        {
            try
            {
                // Maps door numbers to relays: door 1 gives relay 0, door 3 gives relay 2, and 0
                // or any negative number also gives relay 0.
                relayIndex = (relayIndex > 0) ? (relayIndex - 1) : 0;
                string turn = openOrClose ? "on" : "off";
                // Example: door 2, on, time 5, not manual gives /relay/1?turn=on&timer=5; with
                // manualOpen the query is only ?turn=on.
                string timer = manualOpen ? string.Empty : $"&timer={time}";
                _requestUrl = $"http://{_ip}:{_port}/relay/{relayIndex}?turn={turn}{timer}";
                
                // A new client per call carries only this call's Authorization header, so headers
                // from earlier commands never carry over.
                using (var client = new System.Net.Http.HttpClient())
                {
                    // Adicionar autenticação Digest se necessário
                    if (!string.IsNullOrEmpty(_communicationLogin) && !string.IsNullOrEmpty(_communicationPassword))
                    {
                        // The nonce count as 8 zero-padded digits, for example 1 becomes
                        // "00000001".
                        string nonceCount = _nc.ToString("D8"); // Número de contagem
                        // The cnonce is the first 8 hex characters of a new GUID, so every attempt
                        // sends a different client nonce.
                        string cnonce = Guid.NewGuid().ToString("N").Substring(0, 8);
                        // HA1 hashes login, realm and password; HA2 hashes the method and the
                        // exact path with its query; the response hashes HA1, nonce, count,
                        // cnonce, qop and HA2, each joined by colons. All three use SHA-256
                        // whatever algorithm the challenge named, and that name is only echoed
                        // back in the header.
                        string HA1 = CalculateSHA256Hash($"{_communicationLogin}:{_realm}:{_communicationPassword}");
                        // The URI hashed here has to match the uri field below and the path
                        // actually requested, character for character, which is why all three are
                        // built from the same relayIndex, turn and timer values.
                        string HA2 = CalculateSHA256Hash($"GET:/relay/{relayIndex}?turn={turn}{timer}");
                        string digestResponse = CalculateSHA256Hash($"{HA1}:{_nonce}:{nonceCount}:{cnonce}:{_qop}:{HA2}");
                        
                        // algorithm, qop and nc are sent unquoted and the other values quoted. The
                        // count and cnonce here have to be the same ones that went into
                        // digestResponse.
                        string authHeader = $"Digest username=\"{_communicationLogin}\", realm=\"{_realm}\", nonce=\"{_nonce}\", " +
                                            $"uri=\"/relay/{relayIndex}?turn={turn}{timer}\", algorithm={_algorithm}, " +
                                            $"qop={_qop}, nc={nonceCount}, cnonce=\"{cnonce}\", response=\"{digestResponse}\"";
                        
                        // Added to DefaultRequestHeaders, so it applies to the single GET this
                        // client sends.
                        client.DefaultRequestHeaders.Add("Authorization", authHeader);
                        // The count rises before the reply is known, so a request that fails still
                        // uses up a count value; a refreshed challenge sets it back to 1.
                        _nc = _nc + 1;
                    }
                    
                    // Must be set before the client sends its first request, since HttpClient
                    // throws if Timeout changes afterwards; 5 seconds bounds each relay command.
                    client.Timeout = TimeSpan.FromSeconds(5);
                    // .Result blocks until the reply arrives. A timeout or network failure
                    // surfaces as an exception that the catch below turns into false.
                    var response = client.GetAsync(_requestUrl).Result;
                    // The body is read and logged for every status, including the 401 that leads
                    // to the retry.
                    var result = response.Content.ReadAsStringAsync().Result;
                    
                    LogMessage($"Comando enviado para relé {relayIndex}: {turn}, Resposta: {result}");
                    // A 401 means the stored challenge is missing or its nonce has expired: a fresh
                    // one is read and the command is sent once more (door relayIndex + 1 is this
                    // relay). A second 401 or other error status returns false without an exception.
                    if (response.StatusCode == HttpStatusCode.Unauthorized && renewChallenge && GetAuthParameters())
                    {
                        return OpenRelay(relayIndex + 1, openOrClose, manualOpen, time, false);
                    }
                    // Any 2xx status means success; any other status, or a second 401 on the
                    // retry, gives false.
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                // The logged index is the zero-based one, after the mapping at the top.
                LogMessage($"Erro ao acionar relé {relayIndex}: {ex.Message}", ex);
                return false;
            }
        }
        
        /// <summary>
        /// Returns the hash as 32 lowercase hex characters: BitConverter gives pairs such as AB-CD,
        /// then the dashes are removed and the letters lowered.
        /// </summary>
        private string CalculateMD5Hash(string input)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
            }
        }
        /// <summary>
        /// Same formatting as CalculateMD5Hash but 64 characters long. Digest compares lowercase
        /// hex, so the letters must be lowered to match the device's own calculation.
        /// </summary>
        private string CalculateSHA256Hash(string input)
        {
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
                byte[] hashBytes = sha256.ComputeHash(inputBytes);
                return BitConverter.ToString(hashBytes).Replace("-", "").ToLower();
            }
        }
        /// <summary>
        /// Uses doorNumber directly as the relay index, without the one-to-zero mapping that
        /// OpenRelay applies, and asks the device to toggle instead of setting a state.
        /// Authentication goes through NetworkCredential.
        /// </summary>
        private bool ToggleRelay(int doorNumber)
        {
            try
            {
                _requestUrl = $"http://{_ip}:{_port}/relay/{doorNumber}?toggle=true";

                var request = (HttpWebRequest)WebRequest.Create(_requestUrl);
                if (!string.IsNullOrEmpty(_communicationLogin) && !string.IsNullOrEmpty(_communicationPassword))
                {
                    request.Credentials = new NetworkCredential(_communicationLogin, _communicationPassword);
                }

                request.Method = "GET";

                using (var response = request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            string result = reader.ReadToEnd();
                            LogMessage($"Toggle relé {doorNumber}, Resposta: {result}");
                        }
                    }
                }

                // True only means that a success status came back; the relay's new state is not
                // read from the reply.
                return true;
            }
            catch (Exception ex)
            {
                LogMessage($"Erro ao fazer toggle do relé: {_ip}", ex);
                return false;
            }
        }
        /// <summary>
        /// Throws inside its own try, so every call stores LE_CONNECT_ERROR, raises
        /// ErrorConnectingDevice and returns an empty string.
        /// </summary>
        public override string ReadFingerPrint()
        {
            try
            {
                throw new Exception(); //not used function
            }
            catch
            {
                _lastError = LastError.LE_CONNECT_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }

        /// <summary>
        /// Same pattern as ReadFingerPrint, returning a new DataTable with no columns or rows.
        /// </summary>
        public override DataTable ReadFingerPrintZKUSBv10()
        {
            try
            {
                throw new Exception(); //not used function
            }
            catch
            {
                _lastError = LastError.LE_CONNECT_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return new DataTable();
            }
        }

        /// <summary>
        /// Reports an error and returns false for every door; relays are switched through
        /// UnlockDoor and OpenRelay.
        /// </summary>
        public override bool SwitchRelay(string idDevice, int doorNumber, bool activate)
        {
            try
            {
                throw new Exception(); //not used function
            }
            catch
            {
                _lastError = LastError.LE_CONNECT_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Every call fails with LE_INITIALIZE_SDK_ERROR and raises the error event.
        /// </summary>
        public override bool InitSDK()
        {
            try
            {
                throw new Exception(); //not used function
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Stores LE_SETINFO_ERROR and raises the error event, yet returns true, so a caller that
        /// checks only the result sees success.
        /// </summary>
        public override bool SetAccessPeriodOfTime(DateTime startTime1, DateTime stopTime1, DateTime startTime2, DateTime stopTime2, DateTime startTime3, DateTime stopTime3)
        {
            try
            {
                throw new Exception(); //not used function
            }
            catch
            {
                _lastError = LastError.LE_SETINFO_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Stores LE_INITIALIZE_SDK_ERROR, raises the error event and returns false for any key.
        /// </summary>
        public override bool RemoveIDFromHashTable(string key)
        {
            try
            {
                throw new Exception(); //not used function
            }
            catch (Exception)
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Connects on demand when _connected is false and returns text in every case: the version,
        /// a fixed unknown marker, a connect-failure message or the exception text.
        /// </summary>
        public override string FirmwareVersion()
        {
            try
            {
                if (!_connected)
                {
                    if (!ConnectEthernet())
                    {
                        return "Erro ao conectar";
                    }
                }
                
                // The settings endpoint is fetched with a plain GET; ProductCode reads the same
                // document.
                _requestUrl = $"http://{_ip}:{_port}/settings";
                
                var request = (HttpWebRequest)WebRequest.Create(_requestUrl);
                
                if (!string.IsNullOrEmpty(_communicationLogin) && !string.IsNullOrEmpty(_communicationPassword))
                {
                    request.Credentials = new NetworkCredential(_communicationLogin, _communicationPassword);
                }
                
                request.Method = "GET";
                
                using (var response = request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            string result = reader.ReadToEnd();
                            
                            // Extrair a versão do firmware do resultado JSON
                            // O formato está tipicamente em {"fw_version":"1.0.0"}
                            int fwVersionIndex = result.IndexOf("fw_version");
                            // Scans the raw text instead of parsing JSON. For
                            // {"fw_version":"1.0.0"} the value starts after the colon and ends at
                            // the closing brace because no comma follows, and trimming quotes and
                            // spaces leaves 1.0.0; with more keys after it, the value ends at the
                            // next comma.
                            if (fwVersionIndex >= 0)
                            {
                                // IndexOf returns -1 when no colon follows, which makes valueStart
                                // 0, and the next check rejects that.
                                int valueStart = result.IndexOf(':', fwVersionIndex) + 1;
                                if (valueStart > 0)
                                {
                                    int valueEnd = result.IndexOf(',', valueStart);
                                    if (valueEnd < 0) valueEnd = result.IndexOf('}', valueStart);
                                    
                                    // An empty value, or a value with neither a comma nor a brace
                                    // after it, fails this check and falls through to the unknown
                                    // marker.
                                    if (valueEnd > valueStart)
                                    {
                                        return result.Substring(valueStart, valueEnd - valueStart).Trim('"', ' ');
                                    }
                                }
                            }
                            
                            return "Versão desconhecida";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are stored under LE_INITIALIZE_SDK_ERROR and returned as text, so
                // callers get a string and never an exception.
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError() + "\n" + ex.Message;
                LogMessage("Erro ao obter versão de firmware do dispositivo Shelly: " + _ip, ex);
                return "Erro: " + ex.Message;
            }
        }

        /// <summary>
        /// Same connect-then-fetch flow as FirmwareVersion, but every failure path returns the
        /// fixed fallback name, so a caller cannot tell a failure from a reply without a model.
        /// </summary>
        public override string ProductCode()
        {
            try
            {
                if (!_connected)
                {
                    if (!ConnectEthernet())
                    {
                        return "Erro ao conectar";
                    }
                }
                
                _requestUrl = $"http://{_ip}:{_port}/settings";
                
                var request = (HttpWebRequest)WebRequest.Create(_requestUrl);
                
                if (!string.IsNullOrEmpty(_communicationLogin) && !string.IsNullOrEmpty(_communicationPassword))
                {
                    request.Credentials = new NetworkCredential(_communicationLogin, _communicationPassword);
                }
                
                request.Method = "GET";
                
                using (var response = request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            string result = reader.ReadToEnd();
                            
                            // Extrair o modelo do dispositivo do resultado JSON
                            // O formato está tipicamente em {"device":{"type":"SHSW-1"}}
                            int deviceIndex = result.IndexOf("device");
                            // Takes the first "type" after the first "device". For
                            // {"device":{"type":"AB-1"}} no comma follows the value, so it ends at
                            // the first closing brace and trims to AB-1.
                            if (deviceIndex >= 0)
                            {
                                int typeIndex = result.IndexOf("type", deviceIndex);
                                if (typeIndex >= 0)
                                {
                                    int valueStart = result.IndexOf(':', typeIndex) + 1;
                                    if (valueStart > 0)
                                    {
                                        int valueEnd = result.IndexOf(',', valueStart);
                                        if (valueEnd < 0) valueEnd = result.IndexOf('}', valueStart);
                                        
                                        if (valueEnd > valueStart)
                                        {
                                            return result.Substring(valueStart, valueEnd - valueStart).Trim('"', ' ');
                                        }
                                    }
                                }
                            }
                            
                            return "Shelly";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error code and text are stored, yet the return value is the same fallback as
                // for a reply the scan could not read.
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError() + "\n" + ex.Message;
                LogMessage("Erro ao obter código do produto do dispositivo Shelly: " + _ip, ex);
                return "Shelly";
            }
        }

        /// <summary>
        /// Reports success without sending anything; the device clock is not changed and
        /// timeZoneGMT is not read.
        /// </summary>
        public override bool SetDeviceTime(int timeZoneGMT)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {
                _lastErrorString = GetStringFromLastError() + "\n" + ex.Message;
                LogMessage("Erro ao configurar data e hora do dispositivo Shelly: " + _ip, ex);
                return false;
            }
        }

        public override bool StartRealTimeReads()
        {
            // Nada a fazer, pois os dispositivos Shelly não suportam leituras em tempo real
            return true;
        }

        public override bool StopRealTimeReads()
        {
            // Nada a fazer, pois os dispositivos Shelly não suportam leituras em tempo real
            return true;
        }

        /// <summary>
        /// There is no serial link: the call stores LE_INITIALIZE_SDK_ERROR, raises the error event
        /// and returns false.
        /// </summary>
        public override bool ConnectCOM()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch (Exception)
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Nothing can be cancelled; the call reports the error and returns false.
        /// </summary>
        public override bool CancelOperation()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool StartIdentifyMode()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Enrolment is not supported; the call reports the error and returns false whatever userId
        /// and fingerID are.
        /// </summary>
        public override bool StartEnroll(int userId, int fingerID)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetFace(int machineNumber, int dwEnrollNumber, int faceIndex, string strFaceData, int length)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Raises the error event yet returns true, so a caller that checks only the result sees
        /// success.
        /// </summary>
        public override bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, string startTime, string endTime)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Same as the shorter overload: the error is reported and true is returned.
        /// </summary>
        public override bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group, string startTime, string endTime)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override DataTable GetUserInfo(int dwEnrollNumber)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }
            // Callers get null rather than an empty table.
            return null;
        }

        /// <summary>
        /// Returns null after reporting the error.
        /// </summary>
        public override DataTable GetAllUserInfo()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }
            return null;
        }

        /// <summary>
        /// Unlike the overload without flags, this returns the table from
        /// AccessUtils.GenerateUserInformationTable after reporting the error, whatever the three
        /// flags are.
        /// </summary>
        public override DataTable GetAllUserInfo(bool getFingerPrints, bool getFaces, bool getPalm)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }
            return AccessUtils.AccessUtils.GenerateUserInformationTable();
        }

        /// <summary>
        /// Returns -1 for any dwInfo after reporting the error.
        /// </summary>
        public override int GetDeviceInfo(int dwInfo)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch (Exception)
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }
            return -1;
        }

        public override bool Beep(int delayMS)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Returns true without contacting the device and without raising the error event.
        /// </summary>
        public override bool PlaySound(int index)
        {
            try
            {
                return true; // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool ClearLCD()
        {
            try
            {
                return true; // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool WriteToLCD(int row, int col, string text)
        {
            try
            {
                return true; // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Returns -1 for any dwInfo after reporting the error.
        /// </summary>
        public override int GetDeviceStatus(int dwInfo)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }
            return -1;
        }

        /// <summary>
        /// Returns null, not an empty table, after reporting the error; GetNewRecords returns this
        /// method's result.
        /// </summary>
        public override DataTable GetGeneralLogData(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        /// <summary>
        /// Reports success at once, with no error event, unlike most of the operations that have no
        /// counterpart here.
        /// </summary>
        public override bool DeleteEnrollData(int dwEnrollnumber, int dwBackupNumber)
        {
            return true; // Não aplicável a dispositivos Shelly
        }

        public override DataTable GetEnrollDataStr(int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        public override bool ClearAdministrators()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool ClearLog(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool ClearAllData()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Returns true whatever enable is, without contacting the device.
        /// </summary>
        public override bool EnableDevice(bool enable)
        {
            return true; // Não aplicável a dispositivos Shelly
        }

        /// <summary>
        /// The method returns nothing, so the stored error and the event are the only signs that
        /// the call did nothing.
        /// </summary>
        public override void SetCardNumber(int index, uint cardNumber)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }
        }

        public override bool RefreshData()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool ReleaseMovimentsOnBuffer()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Reports the error yet returns true; the same applies to the user, group and time-zone
        /// setters that follow.
        /// </summary>
        public override bool SetUserTZ(int enrollNumber, ArrayList timeZoneIds)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool EnableUser(int enrollNumber, bool enable)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetUserGroup(int enrollNumber, string idGroup, int userGroup)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetGroupTZ(int groupId, ArrayList timeZoneIds)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetTZInfo(int timeZoneNumber, Hashtable weekTimeZone)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Reports the error yet returns true, whatever templates or card data are passed.
        /// </summary>
        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber
                                                , int numberOfFingers, byte[] templates, int rfidCustomID, byte[] faceTemplates)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, int scheduleGroup, byte[] faceTemplates)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Unlike the two other SetCompleteUserInfo overloads, this one returns true without
        /// raising the error event.
        /// </summary>
        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, string RFIDCardnumber,
                                                int numberOfFingers, byte[] templates, int cardCustomID, int scheduleGroup, DataTable dtFaces)
        {
            //not used 
            return true;
        }

        /// <summary>
        /// After reporting its own error it calls GetGeneralLogData, which reports again and
        /// returns null, so one call raises ErrorConnectingDevice twice and returns null.
        /// </summary>
        public override DataTable GetNewRecords()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return GetGeneralLogData(false, DateTime.Now, DateTime.Now);
            }
        }

        /// <summary>
        /// Always uses delay as the auto-off timer and has no catch of its own; OpenRelay already
        /// turns exceptions into false.
        /// </summary>
        public override bool UnlockDoor(int delay, int doorNumber)
        {
            return OpenRelay(doorNumber, true, false, delay);
        }

        public override bool ReadCard()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool SetTimeZone(string idTimeZone, int Sun1, int Sun2, int Sun3, int Mon1, int Mon2, int Mon3,
                                        int Tue1, int Tue2, int Tue3, int Wed1, int Wed2, int Wed3, int Thu1, int Thu2,
                                        int Thu3, int Fri1, int Fri2, int Fri3, int Sat1, int Sat2, int Sat3,
                                        int Hol1Time1, int Hol1Time2, int Hol1Time3, int Hol2Time1, int Hol2Time2,
                                        int Hol2Time3, int Hol3Time1, int Hol3Time2, int Hol3Time3)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch (Exception)
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetUserAuthorize(string idEmployee, string idTimeZone, int AuthorizeDoorId)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch (Exception)
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Unlike the other SetEnrollData overloads, this one stores LE_CONNECT_ERROR.
        /// </summary>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes, int versionFingerPrint)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_CONNECT_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Probes the device only when Connected is already true; an instance that never connected
        /// gets false with no request sent, so ConnectEthernet has to run first.
        /// </summary>
        public override bool CheckConnection()
        {
            try
            {
                if (!Connected)
                {
                    return false;
                }

                // Requests the root path, not the relay path used by ConnectEthernet.
                _requestUrl = $"http://{_ip}:{_port}";
                
                var request = (HttpWebRequest)WebRequest.Create(_requestUrl);
                
                if (!string.IsNullOrEmpty(_communicationLogin) && !string.IsNullOrEmpty(_communicationPassword))
                {
                    request.Credentials = new NetworkCredential(_communicationLogin, _communicationPassword);
                }
                
                // The timeout is in milliseconds; when it runs out, GetResponse throws a
                // WebException that the catch turns into a disconnect.
                request.Timeout = 3000;
                request.Method = "GET";
                
                // GetResponse throws for error statuses too, so a reply such as 500, or a 401 when
                // credentials are absent or refused, counts as unreachable and clears both flags
                // below.
                using (var response = request.GetResponse())
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        // The body is not read; the device counts as reachable once the response
                        // stream opens.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failed probe only logs and clears both flags; no error code is stored and no
                // event is raised.
                LogMessage("Erro ao verificar conexão com dispositivo Shelly: " + _ip, ex);
                Connected = false;
                _connected = false;
                return false;
            }
        }

        /// <summary>
        /// Card and tag operations are not supported; each stores the error, raises the event and
        /// returns an empty or false result.
        /// </summary>
        public override string ReadTag()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }

        public override bool WriteTag(string tagNumber)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Returns null instead of template bytes after reporting the error.
        /// </summary>
        public override byte[] StartEnrollWithReturn(int userId, int fingerID)
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        public override string ReadCardWithReturn()
        {
            try
            {
                throw new Exception(); // Não aplicável a dispositivos Shelly
            }
            catch
            {
                _lastError = LastError.LE_INITIALIZE_SDK_ERROR;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }

        /// <summary>
        /// This override and the ones after it return success or empty text at once, without
        /// contacting the device and without raising the error event.
        /// </summary>
        public override string ReadSystemInfo()
        {
            return "";
        }

        public override string ReadConfig()
        {
            return "";
        }

        public override bool SetConfigurations(bool dhcp, bool useServer, bool syncTime, string ipAddress, string gateway, string subnetMask, string serverIP, string port)
        {
            return true;
        }

        public override bool setInbioMultiCard(string index, string doorId, string group1, string group2, string group3, string group4, string group5)
        {
            return true;
        }

        public override bool deleteInbioMultiCard(string index, string group)
        {
            return true;
        }

        public override bool SetPalm(int machineNumber, int dwEnrollNumber, int index, string template)
        {
            return true;
        }

        public override bool InbioData(int type, string tableName, string data, string filter, string options, out string strResult)
        {
            // strResult has to be assigned before returning because it is an out parameter; it is
            // always an empty string here.
            strResult = "";
            return true;
        }

        public override bool SendInbioInformation()
        {
            return true;
        }

        public override string ScreenShot(string path)
        {
            return "";
        }

        public override bool SendTextLedPanel(int window, string text, string color, int font)
        {
            return true;
        }

        public override bool SendStaticTextLedPanel(int window, string text, string color, int font, int width, int height)
        {
            return true;
        }

        public override bool SendPictureLedPanel(int window, int width, int height, string picture)
        {
            return true;
        }

        public override bool SupremaRemoveDoor()
        {
            return true;
        }

        public override bool SupremaAddDoor(string doorName, int timeout, int relay, int doorPort, int doorSwitchType)
        {
            return true;
        }

        public override bool SupremaAuthConfig(string authMode, bool useServerMatching, bool useFullAccess, int authTimeout)
        {
            return true;
        }

        public override bool SupremSystemConfig(int timezone, bool syncTime, bool useInterphone, bool keyEncrypted, bool useJobCode, bool useAlphanumericID, int cameraFrequency, bool secureTamper)
        {
            return true;
        }

        public override bool ClearCountPeople()
        {
            return true;
        }
    }
}
