/*
 * The start: loads the plug-in, builds a level with one player per name argument and two Lost
 * Droids, fires their spawn RPC, runs a second of frames with the camera on the first droid, then
 * fires its transform. Prints each droid after each step. --multiplayer plays the master client of
 * a room.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;

namespace FellowDroid.Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var multiplayer = args.Contains("--multiplayer");
            var names = args.Where(a => a != "--multiplayer").ToList();

            Level.LoadPlugin(Directory.GetCurrentDirectory());
            var level = Level.Build(names, multiplayer);
            var first = level.SpawnDroid(new Vector3(0f, 0f, 0f), Quaternion.Euler(10f, 30f, 0f));
            var second = level.SpawnDroid(new Vector3(6f, 0f, 0f), Quaternion.identity);
            level.Fire(first, "PickRandomVariantRPC", 0);
            level.Fire(second, "PickRandomVariantRPC", 1);

            for (var frame = 0; frame < 60; frame++) Engine.RunFrame(1f / 60f);
            Console.Write(level.Describe(first));
            Console.Write(level.Describe(second));

            Console.WriteLine("TransformImpulseRPC on droid " + first.GetComponent<Photon.Pun.PhotonView>().ViewID);
            level.Fire(first, "TransformImpulseRPC");
            Console.Write(level.Describe(first));
        }
    }
}
