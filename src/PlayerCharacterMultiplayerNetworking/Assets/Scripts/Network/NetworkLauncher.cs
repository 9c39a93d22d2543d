/*
 * Hosting and joining from a LAN settings screen. Awake finds UnityTransport on the NetworkManager
 * and wires the two buttons. Host binds to all interfaces on the configured port and starts a
 * host. Client reads an IP, starts a client, and waits up to three seconds for the connected
 * callback before shutting down and re-enabling the buttons.
 */
using System.Threading.Tasks;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.UI;

public class NetworkLauncher : MonoBehaviour
{
    [Header("UI Elements")]
    public GameObject LANSettingCanvas;

    public TMP_InputField ipInputField;
    public Button hostButton;
    public Button clientButton;
    public TMP_Text statusText;
    /// <summary>
    /// The same port is used for both hosting and joining.
    /// </summary>
    public ushort port = 7777;

    private UnityTransport transport;

    void Awake()
    {
        if (NetworkManager.Singleton == null)
        {
            Debug.LogError("No NetworkManager found in the scene!");
            return;
        }

        // The return before AddListener leaves both buttons unwired if the NetworkManager or
        // transport is missing.
        transport = NetworkManager.Singleton.GetComponent<UnityTransport>();
        if (transport == null)
        {
            Debug.LogError("No UnityTransport found on NetworkManager!");
            return;
        }

        hostButton.onClick.AddListener(OnHostPressed);
        clientButton.onClick.AddListener(OnClientPressed);
    }

    void OnHostPressed()
    {
        // Both buttons are disabled so a second start cannot be requested while one is in
        // progress. They are re-enabled only on failure.
        hostButton.interactable = false;
        clientButton.interactable = false;

        try
        {
            // Host listens on 0.0.0.0 so other devices can connect via LAN IP
            transport.ConnectionData.Address = "0.0.0.0";
            // Address and port must be set before StartHost, because the transport reads them when
            // it starts listening.
            transport.ConnectionData.Port = port;

            // When the manager is already listening, nothing is started and no status is shown.
            if (!NetworkManager.Singleton.IsListening)
            {
                NetworkManager.Singleton.StartHost();
                SetStatus($"Started as Host on port {port}");
            }
        }
        catch (System.Exception ex)
        {
            SetStatus($"Failed to start host: {ex.Message}");
            Debug.LogError(ex);
            hostButton.interactable = true;
            clientButton.interactable = true;
        }
    }

    async void OnClientPressed()
    {
        hostButton.interactable = false;
        clientButton.interactable = false;

        // Trim removes surrounding spaces, so input made only of spaces counts as empty and is
        // rejected.
        string ipInput = ipInputField.text.Trim();
        if (string.IsNullOrEmpty(ipInput))
        {
            SetStatus("Please enter host IP!");
            hostButton.interactable = true;
            clientButton.interactable = true;
            return;
        }

        transport.ConnectionData.Address = ipInput;
        transport.ConnectionData.Port = port;
        SetStatus($"Trying to connect to Host: {ipInput}");

        // Captured by both local callbacks below, so the wait loop sees their changes.
        bool connected = false;

        // Callback
        void OnClientConnected(ulong clientId)
        {
            // Being local functions, these handlers can be unsubscribed by the same reference at
            // the end.
            connected = true;
            SetStatus($"Connected! ClientID: {clientId}");
        }
        void OnClientDisconnected(ulong clientId)
        {
            connected = false;
            SetStatus("Cannot connect or disconnected.");
        }

        // Register events
        NetworkManager.Singleton.OnClientConnectedCallback += OnClientConnected;
        // Registered before StartClient so that a quick connect or refusal is not missed.
        NetworkManager.Singleton.OnClientDisconnectCallback += OnClientDisconnected;

        // Thử start client
        NetworkManager.Singleton.StartClient();

        // Timeout
        float timeout = 3.0f;
        // The timer counts frame time, not wall-clock time: at 60 fps about 180 loop passes make
        // up the 3 seconds.
        float timer = 0f;

        while (timer < timeout && !connected)
        {
            timer += Time.deltaTime;
            // Returns control to Unity, so the loop continues on a later frame instead of blocking
            // the main thread.
            await Task.Yield();
        }

        // A disconnect callback sets connected back to false, so a refused connection also ends
        // here once the timer runs out.
        if (!connected)
        {
            SetStatus("Failed to connect to host.");
            // Shutdown only when a client is still running; after success the buttons stay
            // disabled.
            if (NetworkManager.Singleton.IsClient)
            {
                NetworkManager.Singleton.Shutdown();
            }
            hostButton.interactable = true;
            clientButton.interactable = true;
        }

        // Remove event
        NetworkManager.Singleton.OnClientConnectedCallback -= OnClientConnected;
        // Both handlers are removed on every path, so they fire only for this one attempt.
        NetworkManager.Singleton.OnClientDisconnectCallback -= OnClientDisconnected;
    }

    /// <summary>
    /// Every status goes to the Unity log as well, which UILogger can then display.
    /// </summary>
    private void SetStatus(string message)
    {
        Debug.Log(message);
        if (statusText != null)
            statusText.text = message;
    }
}
