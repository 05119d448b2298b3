/*
 * Wraps a BaseObject as an entity whose Init and CreateObj do nothing and whose Destroy only runs
 * the base cleanup.
 */
using System;
using LorviZa.Model;

public class MeshSelectAreaEntity : LorviZa.View3D.BaseEntity
{
    public MeshSelectAreaEntity(BaseObject data) : base(data)
    {
    }

    public override void Init()
    {
    }

    public override void CreateObj(Action<object> callback)
    {
    }

    public override void Destroy()
    {
        base.Destroy();
    }
}
