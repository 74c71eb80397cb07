// The network objects that carry their own sync (N12): the server sets the SyncVars when the object
// moves; a client's copy, fed the serialized state as UNet's transport would, follows.
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class NetworkSyncTests : GameTest
{
    static void Transport(NetworkBehaviour server, NetworkBehaviour client)
    {
        var writer = new NetworkWriter();
        server.OnSerialize(writer, false);
        client.OnDeserialize(new NetworkReader(writer.ToArray()), false);
    }

    [Fact]
    public void N12_TransformSyncSetsItsSyncVarsAndTheClientCopyFollows()
    {
        OpenScene("Sync Test");
        var cart = Find<NetworkTranform_Custom>("Cart");
        var crate = Find<SyncTransCust2>("Crate");
        var cartCopy = Object.Instantiate(cart.gameObject).GetComponent<NetworkTranform_Custom>();
        var crateCopy = Object.Instantiate(crate.gameObject).GetComponent<SyncTransCust2>();
        Run(0.1f);

        cart.transform.position = new Vector3(5f, 0f, 0f);
        crate.transform.position = new Vector3(0f, 0f, 7f);
        Run(1.1f);
        Assert.Equal(new Vector3(5f, 0f, 0f), cart.NetworksyncPos);
        Assert.Equal(new Vector3(0f, 0f, 7f), crate.NetworkPos);

        Transport(cart, cartCopy);
        Transport(crate, crateCopy);
        Run(0.1f);
        Assert.Equal(new Vector3(5f, 0f, 0f), cartCopy.transform.position);
        Assert.Equal(new Vector3(0f, 0f, 7f), crateCopy.transform.position);
    }
}
