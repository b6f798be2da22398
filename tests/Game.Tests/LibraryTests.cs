/*
 * Checks library pieces through their example scenes and direct calls. These are Book areas named
 * by page and area, the UGS init listener, and the storage example run as a command line with its
 * output captured. It also checks SetColorWithChildren on a hierarchy built between
 * Engine.BeginScene and EndScene.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The library pieces, as their examples use them.</summary>
    public class LibraryTests
    {
        [Fact]
        public void BookAreasAreNamedByPageAndReportHoverAndClicksUnlessSilenced()
        {
            var book = Scene.Load("Book");
            Assert.NotNull(book.Find("4_2"));
            book.Hover("5_1");
            // Hovering an area shows it at alpha 0.25. Hovering nothing returns it to 0.
            Assert.Equal(0.25f, book.Find("5_1").GetComponent<SpriteRenderer>().color.a);
            book.Hover("");
            Assert.Equal(0f, book.Find("5_1").GetComponent<SpriteRenderer>().color.a);
            book.Click("4_1");
            book.Hover("5_2");
            book.Click("5_2");
            // Area 5_2 adds no "over" or "click" line of its own, while the other areas log each
            // hover, exit and click.
            Assert.Equal(new[] { "over 5_1", "exit", "over 4_1", "click 4_1", "exit" }, book.Log);
            Assert.Empty(book.Errors);
        }

        [Fact]
        public void UGSInitTellsItsListenerOnceWithTrue()
        {
            var init = Scene.Load("UGSInit");
            init.Wait(0.5f);
            // Half a second after load, the listener must have logged exactly one line.
            Assert.Equal(new[] { "UGSInitComplete True" }, init.Log);
        }

        /// <summary>
        /// Runs the storage example with the given arguments and returns its output, trimmed.
        /// </summary>
        static string Storage(params string[] args)
        {
            var output = new StringWriter();
            StorageExample.Run(args, output);
            return output.ToString().Trim();
        }

        [Fact]
        public void StorageKeepsValuesByNameAndRefusesBadNames()
        {
            // A fresh temporary directory keeps values from earlier runs out of the test.
            string dir = Directory.CreateTempSubdirectory().FullName;
            // The name "high score" is read back as high_score, and the file list below shows it
            // stored under that name.
            Storage("--data", dir, "set", "high score", "42 points");
            Assert.Equal("42 points", Storage("--data", dir, "get", "high_score"));
            Assert.Equal("yes", Storage("--data", dir, "exists", "high_score"));
            Assert.Equal("no", Storage("--data", dir, "exists", "other"));
            // A missing name returns the given default.
            Assert.Equal("7", Storage("--data", dir, "get", "other", "7"));
            Assert.Contains("'a/b' contains non-alphanumeric characters", Storage("--data", dir, "set", "a/b", "x"));
            // The refused name "a/b" must leave no file behind.
            Assert.Equal(new[] { "high_score" }, Directory.GetFiles(dir).Select(Path.GetFileName));
            File.WriteAllText(Path.Combine(dir, "broken"), "not base64!");
            // A file whose content is not base64 reads as the default.
            Assert.Equal("fallback", Storage("--data", dir, "get", "broken", "fallback"));
        }

        [Fact]
        public void SetColorWithChildrenRecoloursInactiveChildrenToo()
        {
            Engine.BeginScene();
            var parent = new GameObject("parent").AddComponent<SpriteRenderer>();
            var child = new GameObject("child");
            child.transform.parent = parent.transform;
            var renderer = child.AddComponent<SpriteRenderer>();
            child.SetActive(false);
            Engine.EndScene();
            // On the inactive child, GetOrAddComponent must return the existing renderer rather
            // than add one.
            Assert.Same(renderer, child.GetOrAddComponent<SpriteRenderer>());
            parent.SetColorWithChildren(new Color(1, 0, 0, 0.5f));
            Assert.Equal(0.5f, parent.color.a);
            Assert.Equal(new Color(1, 0, 0, 0.5f), renderer.color);
        }
    }
}
