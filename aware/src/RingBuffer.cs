/// <summary>
/// A fixed-capacity stack that keeps only the newest entries. Push advances offset, wrapping to 0
/// at size, and stores there, so once count reaches size each push overwrites the oldest entry and
/// count stays at size. Pop and Peek read the slot at offset; Pop also clears it and steps offset
/// back, wrapping to the end while entries remain.
/// </summary>
public class RingBuffer
{
    #region メンバ

    /// <summary>
    /// 最大値
    /// </summary>
    private int size;

    /// <summary>
    /// Object配列
    /// </summary>
    private object[] array = null;

    /// <summary>
    /// Object配列の操作位置
    /// </summary>
    private int offset = -1;

    /// <summary>
    /// Object配列に含まれているオブジェクト数
    /// </summary>
    private int count;

    #endregion

    #region コンストラクタ

    /// <summary>
    /// コンストラクタ
    /// ※引数に0が指定された場合は例外(ValidationException)
    /// </summary>
    /// <param name="maxSize">最大値</param>
    public RingBuffer(ushort maxSize)
    {
        // A size of zero is refused; the ushort parameter keeps the capacity at most 65535.
        if (maxSize == 0)
        {
            throw new ValidationException("r\\^骰禌86342284t'W@æ'ƃY_đtð0" +
                               "Ăd");
        }
        this.size = maxSize;
        this.array = new object[this.size];
        //配列を初期化
        for (int i = 0; i < this.size; i++)
        {
            this.array[i] = null;
        }
    }

    #endregion



    #region インスタンスメソッド

    /// <summary>
    /// スタックする
    /// </summary>
    /// <param name="content">オブジェクト</param>
    public void Push(object content)
    {
        //操作位置をインクリメント
        this.offset++;
        // Example with size 3: pushing A, B, C, D gives offsets 0, 1, 2, 0, so D overwrites A and
        // count stays 3.
        if (this.offset == this.size)
        {
            //操作位置が限界値に達した場合は０に戻す
            this.offset = 0;
        }
        //操作位置の配列にオブジェクトを格納
        this.array[this.offset] = content;
        //格納した個数を増やす
        if (this.count < this.size)
        {
            this.count = this.count + 1;
        }
    }

    /// <summary>
    /// ポップする
    /// </summary>
    /// <returns>オブジェクト</returns>
    public object Pop()
    {
        //ポップするオブジェクト
        object retObj = null;

        if (0 < this.count)
        {
            retObj = this.array[this.offset];
            //ポップしたオブジェクトを配列から削除する
            this.array[this.offset] = null;
            //個数を減らす
            this.count = this.count - 1;
            //操作位置を減らす
            this.offset = this.offset - 1;
            // Continuing the example, popping D leaves offset -1 with two entries, so it wraps to
            // 2 and the next pop returns C. When count reaches 0, offset may stay -1, and the next
            // push then starts at 0.
            if (0 > this.offset && 0 < this.count)
            {
                //操作位置が最小値を超えていて、１つ以上オブジェクトが残っている場合
                //操作位置を最大値にする
                this.offset = this.size - 1;
            }
        }
        return retObj;
    }

    /// <summary>
    /// スタックをクリアする
    /// </summary>
    public void Clear()
    {
        //関連したリソースを開放
        for (int i = 0; i < this.size; i++)
        {
            // Every slot is released and offset and count return to their empty values.
            this.array[i] = null;
        }

        //初期化
        this.offset = -1;
        this.count = 0;
    }

    /// <summary>
    /// スタックにオブジェクトが格納されているか
    /// </summary>
    /// <returns>true：格納されているオブジェクトがない false：格納されているオブジェクトがある</returns>
    public bool IsEmpty
    {
        get { return (0 == this.count); }
    }

    /// <summary>
    /// ポップしようとしているオブジェクトを取得する（しかし、オブジェクトはポップしない）
    /// </summary>
    /// <returns>オブジェクト</returns>
    public object Peek()
    {
        //ポップするオブジェクト
        object retObj = null;

        // Peek returns null when the stack is empty, as Pop does, so a stored null looks the same
        // as an empty stack.
        if (0 < this.count)
        {
            retObj = this.array[this.offset];
        }
        return retObj;
    }

    #endregion

}
