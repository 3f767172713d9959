/*
 * Holds a tank's position, pose matrix and hit points, and applies damage. Each constructor sets
 * only part of the data, so the constructor used decides which fields keep their zero defaults.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace PhysXTanks.Entities
{
    class Tank
    {
        private Vector3 position;
        private Matrix pose;
        private int hitPoints;

        public Tank(Vector3 position)
        {
            this.position.X = position.X;
            this.position.Y = position.Y;
            this.position.Z = position.Z;

            this.hitPoints = 100;
        }

        /// <summary>
        /// The matrix is copied element by element; this constructor leaves position at zero and
        /// hitPoints at 0, not 100.
        /// </summary>
        public Tank(Matrix pose)
        {
            this.pose.M11 = pose.M11;
            this.pose.M12 = pose.M12;
            this.pose.M13 = pose.M13;
            this.pose.M14 = pose.M14;
            this.pose.M21 = pose.M21;
            this.pose.M22 = pose.M22;
            this.pose.M23 = pose.M23;
            this.pose.M24 = pose.M24;
            this.pose.M31 = pose.M31;
            this.pose.M32 = pose.M32;
            this.pose.M33 = pose.M33;
            this.pose.M34 = pose.M34;
            this.pose.M41 = pose.M41;
            this.pose.M42 = pose.M42;
            this.pose.M43 = pose.M43;
            this.pose.M44 = pose.M44;
        }

        public Tank()
        {
            this.position.X = 0f;
            this.position.Y = 0f;
            this.position.Z = 0f;

            this.hitPoints = 100;
        }

        /// <summary>
        /// Damage is only subtracted while the tank has hit points left, so once at or below zero
        /// the value stops changing. With 30 hit points, a hit of 50 gives -20 and prints the
        /// message; every later hit prints it again without changing the value.
        /// </summary>
        public virtual void Hit(int damage)
        {
            if (this.hitPoints > 0)
            {
                this.hitPoints -= damage;
            }

            if (this.hitPoints <= 0)
            {
                Console.WriteLine("You are dead bro");
            }
        }

        public Vector3 Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public Matrix Pose
        {
            get { return this.pose; }
            set { this.pose = value; }
        }

        public int HitPoints
        {
            get { return this.hitPoints; }
            set { this.hitPoints = value; }
        }
    }
}
