/*
 * Loads an object file through the Load Object menu item with the file dialog answered, then
 * places the object with a one-line sim and checks its model scale, colliders and rigid body. A
 * second object file, written on the fly, is imported under a decimal-comma locale to show that
 * its numbers parse the same.
 */
using System.IO;
using EyeSim;
using EyeSim.Import;
using StandIn;
using UnityEngine;
using Xunit;

namespace Tests
{
    // Object files (.esObj) through the Load object menu.
    public class ObjectFileTests
    {
        [Fact]
        public void ObjectFromTheLoadObjectMenuIsPlacedAsItsFileDescribesIt()
        {
            Scene.Start();
            Dialog.Answer(TestSetup.DataFile("Sim/post.esObj"), () => Ui.Click("MenuBar/File/Dropdown/Load Object..."));

            // A sim then places the loaded object by its name.
            string sim = Path.Combine(Directory.CreateTempSubdirectory().FullName, "post.sim");
            // The line places the object named Post, which the earlier menu load made known.
            File.WriteAllText(sim, "Post 500 500 0\n");
            ImportWrapper.ImportSim(sim);
            Player.Step(1, Scene.Frame);
            // Index 0 is the only inanimate object in the scene after this sim.
            InanimateObject post = Object.FindObjectsByType<InanimateObject>(FindObjectsSortMode.None)[0];
            Transform model = post.GetComponentInChildren<MeshFilter>().transform.parent;
            // The scale sits on the mesh's parent, not on the object root. Unity's == on vectors
            // compares approximately.
            Assert.True(model.localScale == Vector3.one * 2f);       // scale 2

            // Colliders in mm, centre first, times the scale.
            BoxCollider box = post.GetComponent<BoxCollider>();
            // Sizes come out in metres after scaling: a size of 0.2 at scale 2 means 100 mm in the
            // file.
            Assert.True(box.center == new Vector3(0f, 0.1f, 0f) && box.size == Vector3.one * 0.2f);
            SphereCollider sphere = post.GetComponent<SphereCollider>();
            Assert.True(sphere.center == new Vector3(0f, 0.3f, 0f));
            Assert.Equal(0.08f, sphere.radius, 4);
            CapsuleCollider capsule = post.GetComponent<CapsuleCollider>();
            // Radius and height are rounded to whole millimetres to avoid float noise. Direction 0
            // is Unity's X axis.
            Assert.Equal((40, 160, 0), (Mathf.RoundToInt(capsule.radius * 1000f), Mathf.RoundToInt(capsule.height * 1000f), capsule.direction));

            Rigidbody body = post.GetComponent<Rigidbody>();
            Assert.Equal(3f, body.mass);
            Assert.True(body.centerOfMass == new Vector3(0f, 0.1f, 0f));
            Assert.True(body.isKinematic && post.CompareTag("Immovable"));   // fixed

            // A decimal scale reads the same where the locale writes decimals with a comma.
            string half = Path.Combine(Path.GetDirectoryName(sim), "half.esObj");
            // The file has scale 0.5 and a box collider with centre (0, 50, 0) and size (100, 100,
            // 100) in mm.
            File.WriteAllText(half, $"name Half\nmodel {TestSetup.DataFile("Sim/cube.obj")}\nscale 0.5\ncollider box 0 50 0 100 100 100\n");
            TestSetup.WithDecimalComma(() => ImportWrapper.ImportInanimateObject(half));
            // [^1] takes the last prefab, which is the one just imported.
            InanimateObject halfPrefab = ObjectManager.Instance.InanimateObjectPrefabs[^1];
            Assert.True(halfPrefab.GetComponentInChildren<MeshFilter>(true).transform.parent.localScale == Vector3.one * 0.5f);
            // 100 mm × 0.5 = 50 mm = 0.05 m, which holds only if "0.5" is read as one half despite
            // the comma locale.
            Assert.True(halfPrefab.GetComponent<BoxCollider>().size == Vector3.one * 0.05f);
        }
    }
}
