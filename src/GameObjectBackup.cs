/*
 * Serializable snapshots of collider settings: backup copies fields from a collider of the
 * matching type, and restore gets or adds that collider type on a GameObject and writes the fields
 * back. The base class does nothing in either method. Each subclass casts in backup, so passing a
 * collider of another type throws InvalidCastException.
 */
using System;
using UnityEngine;

/// <summary>
/// Represents a backup copy of a Collider
/// </summary>
[Serializable]
public class ColliderBackup
{
	public virtual void restore(GameObject g) { }
	public virtual void backup(Collider c) { }
}

[Serializable]
public class MeshColliderBackup : ColliderBackup
{
	/// <summary>
	/// Only the convex flag is recorded; the mesh itself is not, and true is used if restore runs
	/// without a prior backup.
	/// </summary>
	public bool convex = true;

	public override void restore(GameObject g)
	{
		MeshCollider c = g.GetOrAddComponent<MeshCollider>();
		c.convex = convex;
	}

	public override void backup(Collider collider)
	{
		var c = (MeshCollider)collider;
		convex = c.convex;
	}
}

[Serializable]
public class BoxColliderBackup : ColliderBackup
{
	public Vector3 center;
	public Vector3 size;

	public override void restore(GameObject g)
	{
		var c = g.GetOrAddComponent<BoxCollider>();
		c.center = center;
		c.size = size;
	}

	public override void backup(Collider collider)
	{
		var c = (BoxCollider)collider;
		center = c.center;
		size = c.size;
	}
}

[Serializable]
public class SphereColliderBackup : ColliderBackup
{
	public Vector3 center;
	public float radius;

	public override void restore(GameObject g)
	{
		var c = g.GetOrAddComponent<SphereCollider>();
		c.center = center;
		c.radius = radius;
	}

	public override void backup(Collider collider)
	{
		var c = (SphereCollider)collider;
		center = c.center;
		radius = c.radius;
	}
}


[Serializable]
public class CapsuleColliderBackup : ColliderBackup
{
	public Vector3 center;
	public int direction;
	public float height;
	public float radius;

	public override void restore(GameObject g)
	{
		var c = g.GetOrAddComponent<CapsuleCollider>();
		// Writes back the same four fields backup records; a Unity capsule direction is an axis
		// index, 0, 1 or 2 for x, y or z.
		c.radius = radius;
		c.direction = direction;
		c.height = height;
		c.center = center;
	}
	
	public override void backup(Collider collider)
	{
		var c = (CapsuleCollider)collider;
		radius = c.radius;
		direction = c.direction;
		height = c.height;
		center = c.center;
	}
}
