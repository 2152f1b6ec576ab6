/*
 * Holds an image either as PNG bytes or as a sprite set directly, and builds the Sprite from the
 * bytes on the first GetSprite. It can split the image into a column-by-row grid. The sprite and
 * the slices are cached, and SetSprite drops the slices so they are rebuilt from the new image.
 * When slicePath is set, the grid is kept as a "column,row" text file and no PNG is stored.
 */
using System.IO;
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// 图片数据类
/// </summary>
public class SpriteData : ObjectData
{
    /// <summary>
    /// 保存的图片数据(PNG)，内置图片和外部文件图片为空
    /// </summary>
    public byte[] data;
    /// <summary>
    /// 分割的列数和行数(都大于0且不同时为1时为图片数组)
    /// </summary>
    public int column;
    public int row;

    //外部图片的分割信息文件
    internal string slicePath;

    Sprite sprite;
    Sprite[] sprites;

    public SpriteData()
    {
        name = "自定义图片";
    }

    public void SetSprite(Sprite sp)
    {
        sprite = sp;
        sprites = null;
        // A sprite with no name takes the data id.
        if (sp != null && (sp.name == null || sp.name == string.Empty))
            sp.name = id;
    }

    public Sprite GetSprite()
    {
        if (sprite == null && data != null)
        {
            // LoadImage resizes the 2x2 texture to the image, and Clamp keeps edges from wrapping
            // into each other. With no bytes and no sprite, null is returned.
            Texture2D t2d = new Texture2D(2, 2);
            t2d.LoadImage(data);
            t2d.wrapMode = TextureWrapMode.Clamp;
            SetSprite(Sprite.Create(t2d, new Rect(0, 0, t2d.width, t2d.height), new Vector2(0.5f, 0.5f)));
        }
        return sprite;
    }

    /// <summary>
    /// 是否被分割为图片数组
    /// </summary>
    public bool IsArray()
    {
        // A 1x1 grid, or a zero in either count, is one image; a 4x1 grid is an array of four.
        return column > 0 && row > 0 && column * row > 1;
    }

    /// <summary>
    /// 获取分割后的图片(从左上开始逐行)，名字为 id_序号
    /// </summary>
    public Sprite[] GetSprites()
    {
        if (!IsArray())
            return null;
        if (sprites == null && GetSprite() != null)
        {
            Rect r = sprite.rect;
            float w = r.width / column;
            float h = r.height / row;
            sprites = new Sprite[column * row];
            for (int y = 0; y < row; y++)
            {
                for (int x = 0; x < column; x++)
                {
                    // Rows are counted from the top but texture y grows upward, so the row is
                    // flipped; with two rows, row 0 takes the upper half. All slices share the one
                    // texture.
                    Rect cr = new Rect(r.x + x * w, r.y + (row - 1 - y) * h, w, h);
                    Sprite sp = Sprite.Create(sprite.texture, cr, new Vector2(0.5f, 0.5f));
                    sp.name = id + "_" + (y * column + x);
                    sprites[y * column + x] = sp;
                }
            }
        }
        return sprites;
    }

    /// <summary>
    /// 取消分割
    /// </summary>
    public void CancelSlice()
    {
        column = 0;
        row = 0;
        sprites = null;
        if (slicePath != null && File.Exists(slicePath))
            File.Delete(slicePath);
    }

    /// <summary>
    /// 保存图片
    /// </summary>
    /// <param name="sp">图片</param>
    /// <param name="column">分割列数(0为不分割)</param>
    /// <param name="row">分割行数(0为不分割)</param>
    /// <param name="name">新的名字(为空则不改)</param>
    public void SaveSprtie(Sprite sp, int column, int row, string name)
    {
        // Only a null name keeps the old name.
        if (name != null)
            this.name = name;
        this.column = column;
        this.row = row;
        // PNG bytes are encoded only when there is no slicePath.
        if (slicePath != null)
        {
            if (IsArray())
                File.WriteAllText(slicePath, column + "," + row);
            else if (File.Exists(slicePath))
                File.Delete(slicePath);
        }
        else if (sp != null && sp.texture != null)
        {
            data = sp.texture.EncodeToPNG();
        }
        SetSprite(sp);
    }
}
