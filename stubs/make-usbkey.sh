#!/bin/sh
# 替身加密锁制作脚本：用 openssl 为一个单位生成 CA锁 与 电子营业执照 两种锁的签名证书和加密证书。
# 用法：stubs/make-usbkey.sh 锁文件夹 单位名称 锁号 统一社会信用代码 [有效天数]
# 证书主题：CN=单位名称，serialNumber=锁号，organizationIdentifier=统一社会信用代码。
# 让程序使用该锁：环境变量 ZBTOOLS_USBKEY=锁文件夹（或宿主 .config 的 appSettings UsbKeyDir）。
set -e
if [ $# -lt 4 ]; then
  echo "usage: $0 DIR UNITNAME LOCKNO CREDITCODE [DAYS]" >&2
  exit 2
fi
dir=$1; unit=$2; lock=$3; uscc=$4; days=${5:-365}
for type in CA锁 电子营业执照; do
  mkdir -p "$dir/$type"
  for use in sign enc; do
    openssl req -x509 -newkey rsa:2048 -nodes -utf8 -days "$days" \
      -subj "/CN=$unit/serialNumber=$lock/organizationIdentifier=$uscc/OU=$type-$use" \
      -keyout "$dir/$type/$use.key" -out "$dir/$type/$use.crt" 2>/dev/null
  done
done
echo "$dir"
