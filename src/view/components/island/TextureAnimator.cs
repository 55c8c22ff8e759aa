/*
 * Plays a sprite-sheet animation on a random subset of wave meshes. The sheet has x columns and y
 * rows; Start scales each texture to one tile and sets the frame period. Update, once per period,
 * writes the current tile offset to every animating wave, then steps one column, wrapping to the
 * next row. After x times y frames FindNextWaves hides all waves, rewinds, and picks a new subset
 * to show.
 */
using UnityEngine;
using System;


namespace view.components.island
{
    public class TextureAnimator : MonoBehaviour
    {
        public GameObject[] WaveMeshes;
        private bool[] WaveAnimating;
        public int minAnimations;
        public int maxAnimations;
        public int x;
        public int y;
        public float FPS;

        private float CurrentXOffest;
        private float CurrentYOffset;
        private int CurrentFrame;
        private float TimePrFrame;
        private int AmountOfFrames;
        private float NextFrame;

        private void Start()
        {
            AmountOfFrames = x * y;
            // This is a period in seconds. For example, FPS 10 gives 0.1 s between frames.
            TimePrFrame = 1f / FPS;
            foreach (GameObject w in WaveMeshes)
            {
                // Each mesh shows one tile: with x = 4 and y = 2 a tile covers a quarter of the
                // width and half the height.
                w.GetComponent<Renderer>().material.mainTextureScale = new Vector2(1f / x, 1f / y);
            }

            NextFrame = Time.time + TimePrFrame;
            FindNextWaves();
        }

        void Update()
        {
            if (Time.time > NextFrame)
            {
                for (int i = 0; i < WaveMeshes.Length; i++)
                {
                    if (WaveAnimating[i])
                    {
                        // The offset is written before it advances, so the first frame after a
                        // reset shows the tile at (0, 0).
                        WaveMeshes[i].GetComponent<Renderer>().material.mainTextureOffset = new Vector2(CurrentXOffest, CurrentYOffset);
                    }
                }

                CurrentXOffest += 1f / x;
                if (CurrentXOffest >= 1f)
                {
                    CurrentXOffest = 0;
                    CurrentYOffset += 1f / y;
                }

                CurrentFrame++;
                // The frame counter allows AmountOfFrames steps before a reset.
                if (CurrentFrame >= AmountOfFrames)
                {
                    FindNextWaves();
                }

                NextFrame = Time.time + TimePrFrame;
            }
        }

        private void FindNextWaves()
        {
            CurrentFrame = 0;
            CurrentXOffest = 0f;
            CurrentYOffset = 0f;
            // A new array clears every flag from the previous round.
            WaveAnimating = new bool[WaveMeshes.Length];

            foreach (GameObject w in WaveMeshes)
            {
                w.GetComponent<Renderer>().enabled = false;
            }

            // The int overload excludes the maximum, so between minAnimations and maxAnimations -
            // 1 picks are made.
            int amountOfWaves = UnityEngine.Random.Range(minAnimations, maxAnimations);
            for (int i = 0; i < amountOfWaves; i++)
            {
                // Picks may repeat, so fewer distinct waves than amountOfWaves can end up shown.
                int rnd = UnityEngine.Random.Range(0, WaveAnimating.Length);
                WaveAnimating[rnd] = true;
                WaveMeshes[rnd].GetComponent<Renderer>().enabled = true;
            }
        }
    }
}
