/*
 * Checks three SelmeTix Unity helpers inside the World fixture: the single-instance rule of
 * StaticBehaviour, the Transform.SetParent overloads that take a local position, rotation and
 * scale, and SpriteCluster spreading its colour and material to every SpriteRenderer under its
 * object. Each test builds its own objects.
 */
using System;
using SelmeTix.Unity;
using UnityEngine;
using Xunit;

namespace Tests.SelmeTix
{
    public class HelperTests : World
    {
        /// <summary>
        /// Subclass whose Current property gives the test a way to compare the instance held in
        /// Inst.
        /// </summary>
        private class Director : StaticBehaviour<Director>
        {
            public static Director Current => Inst;
        }

        [Fact]
        public void StaticBehaviourKeepsOneInstance()
        {
            Director.Initial();
            var first = Director.Current;
            // A second Initial must not make a new instance, and a second component added by hand
            // must throw.
            Director.Initial();

            Assert.Same(first, Director.Current);
            Assert.Throws<Exception>(() => new GameObject("Second").AddComponent<Director>());
        }

        [Fact]
        public void SetParentOverloadsSetOnlyTheirLocalValues()
        {
            var parent = new GameObject("Parent").transform;
            parent.position = new Vector3(5, 0, 0);
            var child = new GameObject("Child").transform;
            child.localScale = new Vector3(2, 2, 2);

            // The parent sits at x = 5 and the local offset is x = 1, so the world position is 6;
            // the earlier scale of 2 is left as it was.
            child.SetParent(parent, new Vector3(1, 0, 0));
            Assert.Equal(new Vector3(6, 0, 0), child.position);
            Assert.Equal(new Vector3(2, 2, 2), child.localScale);

            // Only the rotation changes here, so the local position from the previous call stays
            // at (1, 0, 0).
            child.SetParent(parent, Quaternion.Euler(0, 0, 90));
            Assert.Equal(new Vector3(1, 0, 0), child.localPosition);
            Assert.Equal(90, child.localEulerAngles.z, 3);

            // With a null parent the local values are also the world values.
            child.SetParent(null, Vector3.one, Quaternion.identity, Vector3.one);
            Assert.Null(child.parent);
            Assert.Equal(Vector3.one, child.position);
            Assert.Equal(Vector3.one, child.localScale);
        }

        [Fact]
        public void SpriteClusterSetsColourAndMaterialOnEveryRenderer()
        {
            var root = new GameObject("Cluster");
            var first = root.AddComponent<SpriteRenderer>();
            var child = new GameObject("Child");
            child.transform.SetParent(root.transform);
            var second = child.AddComponent<SpriteRenderer>();
            first.color = Color.red;
            // When the cluster is added, it takes its colour from the root renderer, which is red
            // here.
            var cluster = root.AddComponent<SpriteCluster>();
            Assert.Equal(Color.red, cluster.Color);

            var material = new Material(Shader.Find("Sprites/Default"));
            // Each setter reaches the child's renderer as well as the root's.
            cluster.Color = Color.blue;
            cluster.SharedMaterial = material;

            Assert.Equal(Color.blue, second.color);
            Assert.Same(material, second.sharedMaterial);
            Assert.Same(material, first.sharedMaterial);
        }
    }
}
