// 碰撞信息：定义在UnitCollider中(UnitCollider.CollisionInfo)，这里给出不带外层类名的写法
global using CollisionInfo = UnitCollider.CollisionInfo;
