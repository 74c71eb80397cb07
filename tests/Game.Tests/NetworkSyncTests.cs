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

        // The Wagon's constant sync sends twenty times a second.
        var wagon = Find<NetworkTranform_Custom>("Wagon");
        int sends = 0;
        for (int i = 0; i < 60; i++)
        {
            wagon.transform.position += new Vector3(0.1f, 0f, 0f);
            Vector3 sent = wagon.NetworksyncPos;
            Engine.Step(Frame);
            if (sent != wagon.NetworksyncPos) sends++;
        }
        Assert.InRange(sends, 15, 25);

        // A turn about one axis is sent: by the Wagon at once, by the Cart on its 1 s pulse.
        cart.transform.localEulerAngles = wagon.transform.localEulerAngles = new Vector3(0f, 30f, 0f);
        Run(0.1f);
        Assert.Equal(30f, wagon.NetworksyncRot.y, 1);
        Run(1f);
        Assert.Equal(30f, cart.NetworksyncRot.y, 1);

        // A lerped copy under its turned parent takes the sent rotation as its local one.
        Transport(cart, cartCopy);
        crateCopy.isRawSync = false;
        crateCopy.isLerpSync = true;
        crateCopy.transform.SetParent(cartCopy.transform);
        crate.transform.localEulerAngles = new Vector3(0f, 60f, 0f);
        Run(0.1f);
        Transport(crate, crateCopy);
        Run(0.5f);
        Assert.True(Angle(Quaternion.Euler(0f, 60f, 0f), crateCopy.transform.localRotation) < 1f);

        // A spin about one axis is sent.
        cart.GetComponent<Rigidbody>().angularVelocity = wagon.GetComponent<Rigidbody>().angularVelocity = new Vector3(0f, 2f, 0f);
        Run(0.1f);
        Assert.True(wagon.NetworksyncAngleVel.y > 1f);
        Run(1f);
        Assert.True(cart.NetworksyncAngleVel.y > 1f);
    }
}
