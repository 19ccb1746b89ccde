#!/bin/sh
# Remakes the test certificates (fixtures, not real ones): a test CA, the
# server's certificate (CN=localhost, SAN DNS:localhost and IP:127.0.0.1) and a client
# certificate "<company>:<CNPJ>". PKCS#12 files use the legacy encryption that Mono 6.8 reads.
# Password of both .pfx files: 1234. Run from this folder: sh gera.sh
set -e
LEGADO="-certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1"
openssl req -x509 -newkey rsa:2048 -nodes -keyout ca.key -out ca.crt -days 7300 -subj "/CN=Radar Teste AC" \
  -addext "basicConstraints=critical,CA:TRUE" -addext "keyUsage=critical,keyCertSign,cRLSign"
assina() { # nome assunto extensões
  openssl req -newkey rsa:2048 -nodes -keyout $1.key -out $1.csr -subj "$2"
  printf "$3" > $1.ext
  openssl x509 -req -in $1.csr -CA ca.crt -CAkey ca.key -CAcreateserial -days 7300 -out $1.pem -extfile $1.ext
  openssl pkcs12 -export -inkey $1.key -in $1.pem -certfile ca.crt -passout pass:1234 $LEGADO -out $1.pfx
  rm -f $1.key $1.csr $1.ext $1.pem; chmod 644 $1.pfx
}
assina servidor "/CN=localhost" "subjectAltName=DNS:localhost,IP:127.0.0.1\nextendedKeyUsage=serverAuth\n"
assina cliente "/O=ICP-Brasil/CN=EMPRESA TESTE LTDA:12345678000195" "extendedKeyUsage=clientAuth\n"
rm -f ca.key ca.srl
